/*
 * Show subscribes to the StoreManager's purchase-failed, purchase-succeeded and
 * initialisation-failed events and activates the screen. The first of these events hides the
 * screen and drops all three subscriptions.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Covers the paywall while a purchase runs; hides itself when the store answers.
/// </summary>
public class IAPLoadingScreen : MonoBehaviour
{
    /// <summary>
    /// The manager is kept so that Unsubscribe removes the handlers from the same manager they were
    /// added to; null means not subscribed.
    /// </summary>
    private IAPController.StoreManager manager;

    public void Show()
    {
        // Earlier handlers are cleared first, so a repeated Show does not add them twice.
        Unsubscribe();
        manager = IAPController.Instance.Manager;
        manager.OnPurchaseHasFailed += PurchaseFailed;
        manager.OnPurchaseSucceeded += PurchaseSucceeded;
        manager.OnInitialisationFailed += InitialisationFailed;
        gameObject.SetActive(true);
    }

    private void Hide()
    {
        Unsubscribe();
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // This covers a screen destroyed while it is still shown.
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        if (manager != null)
        {
            manager.OnPurchaseHasFailed -= PurchaseFailed;
            manager.OnPurchaseSucceeded -= PurchaseSucceeded;
            manager.OnInitialisationFailed -= InitialisationFailed;
            manager = null;
        }
    }

    private void PurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Hide();
    }

    private void PurchaseSucceeded(PurchaseEventArgs e)
    {
        Hide();
    }

    private void InitialisationFailed(InitializationFailureReason reason)
    {
        Hide();
    }
}
