using UnityEngine;

/// <summary>
/// The buy button of a sub-package card: buys the logic or the recreation package through the
/// paywall, with the loading screen up until the store answers.
/// </summary>
public class PaywallClickAction : MonoBehaviour
{
    public enum IAPButtonActions
    {
        BuyLogic, BuyRebuild
    }

    [SerializeField] private IAPButtonActions action;
    [SerializeField] private IAPLoadingScreen loadingScreen;

    public void SetAction(IAPButtonActions buttonAction, IAPLoadingScreen screen)
    {
        action = buttonAction;
        loadingScreen = screen;
    }

    public void OnClick()
    {
        PaywallManager paywall = PaywallManager.Instance;
        WK_Sales shownSale = paywall.SelectedSale;
        paywall.SetSalePackage(action == IAPButtonActions.BuyLogic ? PuzzlePurchases.logicversionSale : PuzzlePurchases.recreationversionSale);

        if (loadingScreen != null)
        {
            loadingScreen.Show();
        }
        paywall.OnClickBuy();

        // The paywall's own buy button keeps buying the sale it was shown for.
        paywall.SetSalePackage(shownSale);
    }
}
