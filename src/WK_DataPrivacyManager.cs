/*
 * Tracks the Unity Analytics data-privacy opt-out status, fetching it when the singleton starts.
 * ShowDataPrivacyPage, optionally behind a parental gate, requests the privacy page URL and opens
 * it. isInteractable blocks further requests until that fetch succeeds or fails.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class WK_DataPrivacyManager : WonderSingletonLazy<WK_DataPrivacyManager>
{
  private bool urlOpened;
  private bool isOptOut;
  private bool isInteractable = true;

  protected override void AwakeSingleton()
  {
    DataPrivacy.FetchOptOutStatus(UpdateOptOutStatus);
  }

  private void UpdateOptOutStatus(bool _newStatus)
  {
    isOptOut = _newStatus;
    Debug.Log(string.Format("Updated opt out status to: {0}", _newStatus));
  }

  private void OnFailure(string reason)
  {
    isInteractable = true;
    Debug.LogWarning(string.Format("Failed to get data privacy url: {0}", reason));
  }

  private void OpenUrl(string _url)
  {
    Debug.Log(string.Format("Received data privacy URL: {0}", _url));
    isInteractable = true;
    urlOpened = true;
    Application.OpenURL(_url);
  }

  private void OpenDataPrivacyUrl()
  {
    isInteractable = false;
    DataPrivacy.FetchPrivacyUrl(OpenUrl, OnFailure);
  }

  private void OnApplicationFocus(bool _hasFocus)
  {
    // Regaining focus after the page was opened refetches the status to pick up changes made
    // there; clearing urlOpened limits this to one refetch per opening.
    if (_hasFocus && urlOpened)
    {
      urlOpened = false;
      DataPrivacy.FetchOptOutStatus(UpdateOptOutStatus);
    }
  }

  public void ShowDataPrivacyPage(bool _enableParentalGate = false)
  {
    if (!isInteractable)
    {
      Debug.LogWarning("currently not interactable");
      return;
    }

    if (_enableParentalGate)
    {
      WKParentalGate.Show(ChildProtectionSettings.CP_REMOTE_OTHERS, "Canvas", OpenDataPrivacyUrl);
    }
    else
    {
      OpenDataPrivacyUrl();
    }
  }
}
