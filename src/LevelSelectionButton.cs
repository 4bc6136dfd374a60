/*
 * Shows or hides a purchase lock on a level button, based on its full-version-only flag and the
 * purchase state. It re-checks the lock when a purchase or restore succeeds, and opens the
 * full-version paywall when a locked button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionButton : MonoBehaviour
{
    [SerializeField]
    private Image starIcon = default;

    [SerializeField]
    private bool fullVersionOnly = default;

    [SerializeField]
    private GameObject iapLockGameobject = default;

    private bool applicationQuitting = false;


    private void Start()
    {
        iapLockGameobject.SetActive(fullVersionOnly && !IAPController.Instance.IsFullVersionPurchased());

        // It subscribes only when it starts locked, because an unlocked button has nothing left to
        // update.
        if(iapLockGameobject.activeSelf)
        {
            IAPController.Instance.OnPurchaseOrRestoreSucceeded += UpdateButton;
        }
    }

    private void OnDestroy()
    {
        if(applicationQuitting)
        {
            return;
        }
        // Removing a handler that was never added, as when the button started unlocked, does
        // nothing in C#.
        IAPController.Instance.OnPurchaseOrRestoreSucceeded -= UpdateButton;
    }

    private void UpdateButton()
    {
        iapLockGameobject.SetActive(fullVersionOnly && !IAPController.Instance.IsFullVersionPurchased());
    }

    public void OnClick()
    {
        if(WK_Sounds_Menu.Instance != null)
        {
            WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.LevelClick);
        }

        // The lock object's active state is the only record of whether this level is locked.
        if(iapLockGameobject.activeSelf)
        {
            PaywallManager.Instance.Show(PuzzlePurchases.fullversionSale, default(PaywallViewSetup.ViewSetupVO), false, false);
        }
    }

    private void OnApplicationQuit()
    {
        applicationQuitting = true;
    }
}
