/*
 * On Awake, loads the current language's text table and starts two initialization coroutines.
 */
using UnityEngine;

public class WK_AppSetup : MonoBehaviour
{
  void Awake()
  {
    TextLocalization.LoadLanguage(WK_Helper.Instance.GetLanguage());

    StartCoroutine(ChildProtectionSettings.Init());
    StartCoroutine(IAPRemoteSettings.Init());
  }
}
