using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class PaywallViewSetup_Addon : MonoBehaviour
{
    [Header("Sub-Packages Visuals")]
    private Package_Appearance.PackageVisualContent logicContent = null;
    [Header("Sub-Packages Visuals")]
    private Package_Appearance.PackageVisualContent rebuildContent = null;
    public Sprite logicVisuals = null;
    public Sprite rebuildVisuals = null;

    [Header("Main Package Descriptions")]
    public Text saleDescription = null;
    public Text saleValue = null;
    public Text buyButtonDesc = null;
    public Text mainPkgTitle = null;
    public Text mainPkgSubtitle = null;
    public Text invalidPrice = null;
    public Text validPrice = null;
    public Text recoverSales = null;
    public GameObject saletag = null;
    public GameObject exitButton = null;
    string unlockButtonDesc = null;

    [Header("Sub Packages")]
    public GameObject pkgPrefab = null;
    public GameObject pkgParent = null;
    GameObject uiPkgLogic = null;
    GameObject uiPkgRebuild = null;
    public IAPLoadingScreen addonLoadingScreen = null;

    [Header("Sale Panel")]
    public GameObject bottom = null;
    public GameObject salePanel = null;
    public RectTransform mainPanel = null;

    [Header("Main Panel")]
    float scaleFactor_43_1610 = 1.135f;

    private void Start()
    {
        // Allows this setup to auto-query prices.
        if (IAPController.Instance.IsInitialized())
        { BuildPaywallContent(); }
        else
        { IAPController.Instance.OnPurchaseReady += BuildPaywallContent; }
    }

    private void BuildPaywallContent()
    {
        // Check aspect ratio immediately for better UI experience.
        CheckAspectRatio();

        // Construct visual context to avoid clutter.
        logicContent = new Package_Appearance.PackageVisualContent();
        rebuildContent = new Package_Appearance.PackageVisualContent();
        unlockButtonDesc = TextLocalization.GetText("scene.inapp.button.purchase");

        // Setup sub-packages.
        logicContent._pkg_visualContent = logicVisuals;
        logicContent._pkg_title = SaleTitle_Logic();
        logicContent._pkg_buttonText = unlockButtonDesc;
        logicContent._pkg_subtitle = SubtitleLogic();
        logicContent._pkg_priceValue = PkgPriceLogic();
        logicContent._pkg_clickAction = PaywallClickAction.IAPButtonActions.BuyLogic;
        logicContent.loadingScreen = addonLoadingScreen;

        rebuildContent._pkg_visualContent = rebuildVisuals;
        rebuildContent._pkg_title = SaleTitle_Rebuild();
        rebuildContent._pkg_buttonText = unlockButtonDesc;
        rebuildContent._pkg_subtitle = SubtitleRebuild();
        rebuildContent._pkg_priceValue = PkgPriceRebuild();
        rebuildContent._pkg_clickAction = PaywallClickAction.IAPButtonActions.BuyRebuild;
        rebuildContent.loadingScreen = addonLoadingScreen;

        // Initiliaze paywall content where required.
        buyButtonDesc.text = unlockButtonDesc;
        mainPkgTitle.text = SaleTitle();
        mainPkgSubtitle.text = SubtitleMain();
        validPrice.text = SaleFullPrice();

        // Calculate sale value for the bundle.
        float logicPrice = IAPController.Instance.GetCleanSalePrice(PuzzlePurchases.logicversionSale);
        float rebuildPrice = IAPController.Instance.GetCleanSalePrice(PuzzlePurchases.recreationversionSale);
        float bundlePrice = IAPController.Instance.GetCleanSalePrice(PuzzlePurchases.fullversionSale);
        // The bundle is compared against buying both sub-packages separately; bundlePrice is the bundle's
        // own sale price.
        float originalPrice = logicPrice + rebuildPrice;

        // Setup original price view.
        invalidPrice.text = originalPrice.ToString("C", WK_Helper.Instance.
            GetCultureInfoByCurrency(IAPController.Instance.
            GetPriceCurrencyCode(PuzzlePurchases.fullversionSale)));

        // Calculate number for telling user how much he saves.
        int savedPercent = Mathf.CeilToInt(Mathf.Abs((1f - bundlePrice / originalPrice) * 100f));
        recoverSales.text = TextLocalization.GetText("scene.inapp.button.restore");
        saleDescription.text = TextLocalization.GetText("scene.inapp.promo.desc").
            Replace("%@", (savedPercent + "%").Bold());

        // Setup sub-packages as needed.
        if (!IAPController.Instance.IsLogicVersionPurchased())
        { uiPkgLogic = CreateSubPackageUI(uiPkgLogic, logicContent); }
        if (!IAPController.Instance.IsRecreationVersionPurchased())
        { uiPkgRebuild = CreateSubPackageUI(uiPkgRebuild, rebuildContent); }

        // Setup paywall functionality where required.
        GetComponent<PaywallManager>().OnShow += OnAppear;
        // Runs on both show and hide so purchases made while the paywall was open remove their
        // cards.
        GetComponent<PaywallManager>().OnShow += StatusUpdate;
        GetComponent<PaywallManager>().OnHide += StatusUpdate;
    }

    private void OnAppear()
    {
        // Re-activate timer.
        exitButton.GetComponent<PaywallExitButtonAnim>().ReleaseAnim();

        // Check for sale tag animation.
        StartSaleTagAnim();
    }
    
    private void StatusUpdate()
    {
        // A bought card leaves its parent at once, as Destroy waits for the end of the frame.
        if (IAPController.Instance.IsLogicVersionPurchased())
        { if (uiPkgLogic != null) uiPkgLogic.transform.SetParent(null); Destroy(uiPkgLogic); uiPkgLogic = null; }
        if (IAPController.Instance.IsRecreationVersionPurchased())
        { if (uiPkgRebuild != null) uiPkgRebuild.transform.SetParent(null); Destroy(uiPkgRebuild); uiPkgRebuild = null; }

        // Check current UI visibility and act accordingly.
        if (pkgParent.transform.childCount == 1)
        { SetupOnePkgAppearance(); }
        else if (pkgParent.transform.childCount > 1) { ResetPkgAppearance(); }
    }

    private void CheckAspectRatio()
    {
        // Store the game's screen or window size, not the desktop's resolution.
        Resolution res = new Resolution { width = Screen.width, height = Screen.height };

        // Apply matice format so Width and Height won't be factored into the value.
        // As author well is not fully aware if orientation is impacting anything or not, taking safe approach.
        float aspect = ((float)Mathf.Max(res.width, res.height) / (float)Mathf.Min(res.width, res.height));

        // Algorithm below might not be as accurate as we wanted, need for manual setup in prefab maybe.
        // Floats could be also used as divider
        if (aspect >= 1.8)
        {
            // 19:9 Aspect for bundle promo.
            ScaleMainPanelToOne();
        }
        else if (aspect > 1.7 && aspect < 1.8)
        {
            // 16:9 Aspect for bundle promo.
            ScaleMainPanelToOne();
        }
        else if (aspect >= 1.5f && aspect < 1.7)
        {
            // 16:10 Aspect for bundle promo.
            ScaleMainPanel();
        }
        else
        {
            // 4:3 Aspect for bundle promo.
            ScaleMainPanel();
        }
    }

    private void ScaleMainPanel()
    {
        mainPanel.localScale = Vector3.one * scaleFactor_43_1610;
    }

    private void ScaleMainPanelToOne()
    {
        mainPanel.localScale = Vector3.one;
    }

    /// <summary>
    /// The pkg argument is overwritten straight away; only the returned object matters.
    /// </summary>
    private GameObject CreateSubPackageUI(GameObject pkg, Package_Appearance.PackageVisualContent content)
    {
        pkg = Instantiate(pkgPrefab);
        pkg.transform.SetParent(pkgParent.transform, false);
        pkg.GetComponent<Package_Appearance>().SetPackageAppearance(content);
        return pkg;
    }

    /// <summary>
    /// Killing first stops loops from stacking each time the paywall is shown.
    /// </summary>
    private void StartSaleTagAnim()
    {
        // Stop any potential stray tween animation.
        saletag.transform.DOKill();

        // Check if iniitial rect values needs to be reset.
        if (saletag.GetComponent<InitialRectVals>() != null)
        // Above doesn't need additional else statement.
        { saletag.GetComponent<InitialRectVals>().ResetScale(); }

        // Call sale tag scale anim.
        saletag.GetComponent<RectTransform>().
            DOScale(saletag.GetComponent<InitialRectVals>().StartScale() * 1.1f, 0.7f).
            SetLoops(-1, LoopType.Yoyo).
            SetEase(Ease.InOutSine);
    }

    private void SetupOnePkgAppearance()
    {
        pkgParent.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
        pkgParent.GetComponent<HorizontalLayoutGroup>().padding.bottom = 30;
        bottom.SetActive(false);
        // The remaining card is scaled to 1.2 and the sale panel inset by 225 on each side to fill
        // the space left by the hidden bottom row.
        pkgParent.transform.GetChild(0).GetComponent<RectTransform>().localScale = Vector3.one * 1.2f;
        salePanel.GetComponent<RectTransform>().offsetMin = new Vector2(225, 0);
        salePanel.GetComponent<RectTransform>().offsetMax = new Vector2(-225, 0);
    }

    private void ResetPkgAppearance()
    {
        pkgParent.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.UpperCenter;
        pkgParent.GetComponent<HorizontalLayoutGroup>().padding.bottom = 0;
        bottom.SetActive(true);
        pkgParent.transform.GetChild(0).GetComponent<RectTransform>().localScale = Vector3.one;
        salePanel.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        salePanel.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
    }

    /// <summary>
    /// The store title ends with a bracketed suffix; everything from the last "(" on is cut. Titles
    /// without "(" are returned unchanged.
    /// </summary>
    private string SaleTitle()
    {
        // Fetching the main pack title, removing GPAS value.
        string title = IAPController.Instance.GetSaleTitle(PuzzlePurchases.fullversionSale);
        int lastParenthesis = title.LastIndexOf("(");
        if (lastParenthesis != -1) { title = title.Substring(0, lastParenthesis).Trim(); }

        return title;
    }

    private string SaleTitle_Logic()
    {
        // Fetching additional pkg's title, removing GPAS value.
        string title = IAPController.Instance.GetSaleTitle(PuzzlePurchases.logicversionSale);
        int lastParenthesis = title.LastIndexOf("(");
        if (lastParenthesis != -1) { title = title.Substring(0, lastParenthesis).Trim(); }
        return title;
    }

    private string SaleTitle_Rebuild()
    {
        // Fetching additional pkg's title, removing GPAS value.
        string title = IAPController.Instance.GetSaleTitle(PuzzlePurchases.recreationversionSale);
        int lastParenthesis = title.LastIndexOf("(");
        if (lastParenthesis != -1) { title = title.Substring(0, lastParenthesis).Trim(); }
        return title;
    }

    private string SubtitleMain()
    {
        return IAPController.Instance.GetSaleDescription(PuzzlePurchases.fullversionSale);
    }

    private string SubtitleLogic()
    {
        return IAPController.Instance.GetSaleDescription(PuzzlePurchases.logicversionSale);
    }

    private string SubtitleRebuild()
    {
        return IAPController.Instance.GetSaleDescription(PuzzlePurchases.recreationversionSale);
    }

    private string SaleFullPrice()
    {
        return IAPController.Instance.GetSalePrice(PuzzlePurchases.fullversionSale);
    }

    private string PkgPriceLogic()
    {
        return IAPController.Instance.GetSalePrice(PuzzlePurchases.logicversionSale);
    }

    private string PkgPriceRebuild()
    {
        return IAPController.Instance.GetSalePrice(PuzzlePurchases.recreationversionSale);
    }
}
