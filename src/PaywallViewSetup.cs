/*
 * Fills the paywall's labels and buttons for the selected sale and picks which button gets focus
 * first. SetupView first writes localized placeholder texts. It then replaces price, title and
 * description with store data, either at once if IAPController is initialized or later through its
 * OnPurchaseReady event. The sale is always read from PaywallManager.Instance.SelectedSale, so
 * that must be set before SetupView runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PaywallViewSetup : MonoBehaviour
{
    [SerializeField] GameObject paywallDescription;
    [SerializeField] GameObject paywallTitle;
    [SerializeField] GameObject purchaseButton;
    [SerializeField] Selectable purchaseButtonSelectable;
    [SerializeField] GameObject restoreButton;
    [SerializeField] Text leftTeaserText;
    [SerializeField] GameObject promoButton;
    [SerializeField] Selectable promoButtonSelectable;
    [SerializeField] Image promoPriceTag;
    [SerializeField] Text promoTitleText;
    [SerializeField] Text promoDescriptionText;

    Text titleText;
    Text descriptionText;

    Text btnPurchaseText;
    Text btnRestoreText;

    /// <summary>
    /// Caches the first Text found under each serialized object; those objects must be assigned, or
    /// these calls throw.
    /// </summary>
    private void Awake()
    {
        titleText = paywallTitle.GetComponentInChildren<Text>();
        descriptionText = paywallDescription.GetComponentInChildren<Text>();
        btnPurchaseText = purchaseButton.GetComponentInChildren<Text>();
        btnRestoreText = restoreButton.GetComponentInChildren<Text>();
    }

    public void SetupView(ViewSetupVO vo)
    {
        LocalizeView(vo.onlyInfo);

        paywallTitle.SetActive(true);
        purchaseButton.SetActive(!vo.onlyInfo);
    }

    /// <summary>
    /// Sets focus for keyboard or controller navigation. The promo button is chosen only when it
    /// exists and is active in the hierarchy; otherwise the purchase button is focused.
    /// </summary>
    public void SelectFirstButton()
    {
        if (promoButton != null && promoButton.activeInHierarchy)
        {
            EventSystem.current.SetSelectedGameObject(promoButtonSelectable.gameObject);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(purchaseButtonSelectable.gameObject);
        }
    }

    void LocalizeView(bool onlyInfo)
    {
        // The description stays hidden until UpdateSaleDescription supplies store text.
        descriptionText.text = string.Empty;
        paywallDescription.SetActive(false);

        btnPurchaseText.text = TextLocalization.GetText("scene.inapp.button.purchase");
        btnRestoreText.text = TextLocalization.GetText("scene.inapp.button.restore");
        leftTeaserText.text = TextLocalization.GetText("scene.inapp.teaser");

        if (promoPriceTag != null)
        {
            promoPriceTag.gameObject.SetActive(false);
        }

        if (promoTitleText != null)
        {
            promoTitleText.text = TextLocalization.GetText("scene.inapp.promo.title");
        }

        if (promoDescriptionText != null)
        {
            promoDescriptionText.text = TextLocalization.GetText("scene.inapp.promo.desc");
        }

        // The fallback name is a localization key, and its text is shown until store data replaces
        // it.
        titleText.text = TextLocalization.GetText(PaywallManager.Instance.SelectedSale.fallbackProductName);
        if (IAPController.Instance.IsInitialized())
        {
            UpdatePurchaseButton();
            UpdateSaleTitle();
            UpdateSaleDescription();
        }
        else
        {
            // Removed first, so a view set up again before the store is ready subscribes once.
            IAPController.Instance.OnPurchaseReady -= UpdatePurchaseButton;
            IAPController.Instance.OnPurchaseReady -= UpdateSaleTitle;
            IAPController.Instance.OnPurchaseReady -= UpdateSaleDescription;
            IAPController.Instance.OnPurchaseReady += UpdatePurchaseButton;
            IAPController.Instance.OnPurchaseReady += UpdateSaleTitle;
            IAPController.Instance.OnPurchaseReady += UpdateSaleDescription;
        }
    }

    /// <summary>
    /// Appends the price to the localized label that LocalizeView just wrote, e.g. "Buy" plus price
    /// "0.99" gives "Buy 0.99".
    /// </summary>
    private void UpdatePurchaseButton()
    {
        string price = IAPController.Instance.GetSalePrice(PaywallManager.Instance.SelectedSale);
        btnPurchaseText.text = btnPurchaseText.text + " " + price;
    }

    private void UpdateSaleTitle()
    {
        string title = IAPController.Instance.GetSaleTitle(PaywallManager.Instance.SelectedSale);

        // Cuts the title at the last "(" and trims it, e.g. "Puzzle Pack (Game)" becomes "Puzzle
        // Pack". Titles without "(" are left unchanged.
        int lastParantheses = title.LastIndexOf("(");
        if (lastParantheses != -1)
        {
            title = title.Substring(0, lastParantheses).Trim();
        }

        titleText.text = title;
    }

    private void UpdateSaleDescription()
    {
        string description = IAPController.Instance.GetSaleDescription(PaywallManager.Instance.SelectedSale);
        descriptionText.text = description;
        paywallDescription.SetActive(true);
    }

    /// <summary>
    /// Setting onlyInfo to true hides the purchase button here, and in PaywallManager.Show it skips
    /// click counting and tracking.
    /// </summary>
    public struct ViewSetupVO
    {
        public bool onlyInfo;
    }
}
