/*
 * Drives a help button. Start picks whichever of the 2D or 3D visuals is active, hides it 1000
 * units back along moveInDirection, and sets localized labels. MoveIn and MoveOut slide it between
 * that hidden spot and its start position, and MoveIn acts only when online. A click punches the
 * scale, then, if online, shows a parental gate whose success opens a language-specific web page.
 */
using UnityEngine;
using DG.Tweening;

public class WK_HelpButton : MonoBehaviour {
  [SerializeField]
  Transform visuals2D;
  [SerializeField]
  Transform visuals3D;
  [SerializeField]
  Vector3 moveInDirection;

  Transform activeVisuals;
  Vector3 initialLocalPosition;

  bool isBlocked;

	void Start ()
  {
    if(visuals2D.gameObject.activeInHierarchy)
    {
      activeVisuals = visuals2D;
    }
    else
    {
      activeVisuals = visuals3D;
    }

    // Normalizing makes the hidden offset exactly 1000 units regardless of the configured length.
    moveInDirection = moveInDirection.normalized;
    initialLocalPosition = activeVisuals.localPosition;
    activeVisuals.localPosition += moveInDirection * -1000f;
    
    if(WK_Helper.Instance.IsiPhoneX())
    {
    }

    TextMesh[] _allLabels = GetComponentsInChildren<TextMesh>();

    foreach(TextMesh _label in _allLabels)
    {
      _label.text = TextLocalization.GetText("screen.start.item.for_parents");
    }

    UnityEngine.UI.Text[] _allUILables = GetComponentsInChildren<UnityEngine.UI.Text>();

    foreach(UnityEngine.UI.Text _labelUI in _allUILables)
    {
      _labelUI.text = TextLocalization.GetText("screen.start.item.for_parents");
    }
  }

  void PlayOnTouchSound()
  {
    if (WK_Sounds_Menu.Instance != null)
    {
      WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.GroundTock);
    }
  }

  public void OnClick()
  {
    if(isBlocked)
    {
      return;
    }

    // isBlocked ignores clicks until the punch completes; it is cleared after the gate is shown,
    // or at once when offline.
    isBlocked = true;
    
    activeVisuals.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.2f, 2, 4).SetDelay(0.05F).SetUpdate(UpdateType.Fixed).OnComplete(() =>
    {
      if (WK_Helper.Instance.IsInternetConnectionAvailable())
      {
        WKParentalGate.Show
        (
          ChildProtectionSettings.CP_REMOTE_PROMO_BUTTON,
          "Canvas",
          () =>
          {
            InvokeOnHide();

            string _url = string.Empty;

            // The German language code gets the German page; every other code gets the English
            // one.
            if (WK_Helper.Instance.GetLanguageCode() == "de")
            {
              _url = "https://kids-games.example/mobile/gameguide/for-parents/index_de.html";
            }
            else
            {
              _url = "https://kids-games.example/mobile/gameguide/for-parents/index_en.html";
            }

            _url = _url + WK_Helper.Instance.GetRemoteWebcallParameters() + "&showtoolbar=true&uniwebviewcallback=true";
            WK_WebView.Instance.ShowWebview(_url);
          },
          InvokeOnHide
        );
      }

      isBlocked = false;
    });

    PlayOnTouchSound();
  }

  void InvokeOnHide()
  {
  }

  public void MoveIn()
  {
    // Offline, the button stays hidden, matching the click path that does nothing offline.
    if(!WK_Helper.Instance.IsInternetConnectionAvailable())
    {
      return;
    }

    // Killing a running slide first keeps MoveIn and MoveOut from fighting over the position.
    if (DOTween.IsTweening(activeVisuals, false))
    {
      activeVisuals.DOKill();
    }
    activeVisuals.DOLocalMove(initialLocalPosition, 0.5f, false).SetEase(Ease.OutQuart, 0.5f);
  }

  public void MoveOut()
  {
    if(DOTween.IsTweening(activeVisuals, false))
    {
      activeVisuals.DOKill();
    }
    activeVisuals.DOLocalMove(initialLocalPosition + (moveInDirection * -1000), 0.5f, false).SetEase(Ease.InQuint, 0.5f);
  }
}
