/*
 * Shows and hides a purchase popup for one WK_Sales item by fading its CanvasGroup, and passes buy
 * and restore clicks on to IAPController. Show records the sale, counts the opening in
 * PlayerPrefs, creates a SaleOfferTracker and configures PaywallViewSetup. Hide fades the popup
 * out and disposes that tracker. The nested SaleOfferTracker listens to the store manager's events
 * from its construction until Dispose, and records which purchase attempt each result belongs to.
 * A successful purchase or restore reported by IAPController closes the popup through Hide.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;
using System.Security.Cryptography;

[RequireComponent(typeof(CanvasGroup))]
public class PaywallManager : WonderSingleton<PaywallManager>
{
    public event Action OnHide = delegate { };
    public event Action OnShow = delegate { };

    public WK_Sales SelectedSale { get; private set; }

    public SaleOfferTracker OfferTracker { get; private set; }

    private CanvasGroup canvasGroup;
    private PaywallViewSetup viewSetup;

    private bool applicationQuitting;

    private const string TOTAL_CLICKS = "Paywall_Total_Clicks";

    /// <summary>
    /// This follows the fade. During a 0.4 s fade-in it turns true once alpha passes 0.5, and
    /// during Hide it turns false partway through the 0.3 s fade-out.
    /// </summary>
    public bool Visible { get { return canvasGroup.alpha > 0.5f; } }
    /// <summary>
    /// The count is kept in PlayerPrefs, so it survives restarts, and it reads 0 until first set.
    /// Only openings in Show that are not info-only increment it.
    /// </summary>
    public int TotalPaywallClicks
    {
        get { return PlayerPrefs.GetInt(TOTAL_CLICKS, 0); }
        private set { PlayerPrefs.SetInt(TOTAL_CLICKS, value); }
    }

    protected override void AwakeSingleton()
    {
        viewSetup = GetComponent<PaywallViewSetup>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// The popup starts fully hidden and click-through. Subscribing Hide here means any successful
    /// purchase or restore closes the popup.
    /// </summary>
    void Start()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        IAPController.Instance.OnPurchaseOrRestoreSucceeded += Hide;
    }

    /// <summary>
    /// When OnApplicationQuit has already run, unsubscribing is skipped so that
    /// IAPController.Instance is not touched during shutdown.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (applicationQuitting)
            return;

        IAPController.Instance.OnPurchaseOrRestoreSucceeded -= Hide;
    }

    void OnApplicationQuit()
    {
        applicationQuitting = true;
    }

    void Update()
    {
        // In Unity, Escape is the Android back key. It closes the popup only while it is visible
        // and while no WKParentalGate instance exists.
        if (Input.GetKeyDown(KeyCode.Escape) && Visible && WKParentalGate.Instance == null)
        {
            Hide();
        }
    }

    /// <summary>
    /// Returns false and changes nothing if the popup is already visible, or if the sale is owned
    /// and skipIsPurchasedCheck is false. Otherwise it opens the view and returns true.
    /// </summary>
    public bool Show(WK_Sales sale, PaywallViewSetup.ViewSetupVO paywallViewVO, bool instant = false, bool skipIsPurchasedCheck = false)
    {
        if (Visible)
            return false;

        if (!skipIsPurchasedCheck && IAPController.Instance.IsSalePurchased(sale))
            return false;

        if (WK_Sounds_Menu.Instance != null)
            WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.PopupOpen);

        SelectedSale = sale;

        // Info-only views are not counted and get no tracker, so the click handlers below skip
        // tracking for them.
        if (!paywallViewVO.onlyInfo)
        {
            TotalPaywallClicks++;
            OfferTracker = new SaleOfferTracker(SelectedSale);
        }

        if (viewSetup != null)
            viewSetup.SetupView(paywallViewVO);

        gameObject.SetActive(true);
        // Moving to the last sibling draws the popup above its UI siblings. Hide moves it back to
        // first.
        transform.SetAsLastSibling();

        if (instant)
        {
            GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            GetComponent<CanvasGroup>().DOFade(1f, 0.4f).SetEase(Ease.InOutQuad);
        }

        // Raycasts are blocked at once, so clicks cannot reach UI behind the fading popup.
        // Interactable waits 0.1 s of unscaled time (the true argument), so it also arrives while
        // time is paused.
        canvasGroup.blocksRaycasts = true;
        if (!instant)
        {
            DOVirtual.DelayedCall(0.1f, () =>
            {
                canvasGroup.interactable = true;
                SelectFirstButton();
            }, true);
        }
        else
        {
            canvasGroup.interactable = true;
            SelectFirstButton();
        }

        OnShow();
        return true;
    }

    /// <summary>
    /// Replaces the sale used by OnClickBuy and by the view's price and title lookups, without
    /// reopening the popup or starting new tracking.
    /// </summary>
    public void SetSalePackage(WK_Sales _sale)
    {
        SelectedSale = _sale;
    }

    public void SelectFirstButton()
    {
        if (viewSetup != null)
        {
            viewSetup.SelectFirstButton();
        }
    }

    /// <summary>
    /// OnHide and tracker disposal happen immediately. Only the sibling move and the input blocking
    /// wait for the fade to finish.
    /// </summary>
    public void Hide()
    {
        GetComponent<CanvasGroup>().DOFade(0f, 0.3f).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            transform.SetAsFirstSibling();
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        });

        OnHide();

        // Disposing unsubscribes the tracker from the store manager, and setting it to null stops
        // later clicks from reaching it.
        if (OfferTracker != null)
        {
            OfferTracker.Dispose();
            OfferTracker = null;
        }
    }

    public void OnClickBuy()
    {
        if (OfferTracker != null)
        {
            OfferTracker.TrackBuyButtonClick();
        }

        IAPController.Instance.BuySale(SelectedSale);
    }

    public void OnClickRestore()
    {
        if (OfferTracker != null)
        {
            OfferTracker.TrackPurchaseRestoreClick();
        }

        IAPController.Instance.RestorePurchases();
    }

    /// <summary>
    /// Only clears the UI selection; no video playback is started here.
    /// </summary>
    public void OnClickPlayPreviewVideo()
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Records the outcome of purchase and restore attempts for one paywall opening. Click methods
    /// set a "currently trying" flag. The next store event clears that flag and writes its result
    /// into SalePurchaseResult or BundlePurchaseResult. Events that arrive with no flag set leave
    /// the results unchanged.
    /// </summary>
    public class SaleOfferTracker : IDisposable
    {
        private readonly WK_Sales sale = null;
        private readonly string allPlatformsID;

        public string SaleID { get { return allPlatformsID; } }

        private bool currentlyTryingToBuyBundle = false;
        private bool currentlyTryingToBuySale = false;
        private bool currentlyTryingRestorePurchase = false;

        public bool TriedBuyingSale { get; private set; }
        public bool TriedBuyingBundle { get; private set; }
        public bool PurchaseRestored { get; private set; }

        public string SalePurchaseResult { get; private set; }
        public string BundlePurchaseResult { get; private set; }
        /// <summary>
        /// True only while neither the buy nor the bundle button has been clicked; restore clicks
        /// do not count.
        /// </summary>
        public bool NoInteraction
        {
            get
            {
                return !(TriedBuyingSale || TriedBuyingBundle);
            }
        }

        public SaleOfferTracker(WK_Sales _sale)
        {
            sale = _sale;

            // Dots become underscores, e.g. "a.b.c" gives "a_b_c".
            allPlatformsID = sale.allPlatformsID.Replace('.', '_');

            BundlePurchaseResult = "not_bought";
            SalePurchaseResult = "not_bought";

            // These subscriptions last until Dispose, so an undisposed tracker keeps receiving
            // store events.
            IAPController.Instance.Manager.OnInitialisationFailed += InitializeFailedHandler;
            IAPController.Instance.Manager.OnPurchaseHasFailed += PurchaseFailedHandler;
            IAPController.Instance.Manager.OnPurchaseSucceeded += PurchaseSucceededHandler;
            IAPController.Instance.Manager.OnPurchasesRestored += PurchasesRestoredHandler;
        }

        /// <summary>
        /// Starting a sale attempt cancels any pending bundle attempt, so a later store event is
        /// credited to the sale.
        /// </summary>
        public void TrackBuyButtonClick()
        {
            TriedBuyingSale = true;
            currentlyTryingToBuySale = true;
            currentlyTryingToBuyBundle = false;
        }

        public void TrackBundleButtonClick()
        {
            TriedBuyingBundle = true;
            currentlyTryingToBuyBundle = true;
            currentlyTryingToBuySale = false;
        }

        public void TrackPurchaseRestoreClick()
        {
            // Set true on click, then overwritten with the success value when
            // PurchasesRestoredHandler runs.
            PurchaseRestored = true;
            currentlyTryingRestorePurchase = true;
        }

        public void InitializeFailedHandler(InitializationFailureReason error)
        {
            // The sale flag is checked first. If neither flag is set, the failure is only logged.
            if (currentlyTryingToBuySale)
            {
                currentlyTryingToBuySale = false;
                SalePurchaseResult = error.ToString();
            }
            else if (currentlyTryingToBuyBundle)
            {
                currentlyTryingToBuyBundle = false;
                BundlePurchaseResult = error.ToString();
            }

            Debug.Log("InitializeFailed: " + error);
        }
        /// <summary>
        /// The event arguments are not inspected, so any successful purchase while a flag is set
        /// counts for the pending attempt.
        /// </summary>
        public void PurchaseSucceededHandler(PurchaseEventArgs e)
        {
            if (currentlyTryingToBuySale)
            {
                currentlyTryingToBuySale = false;
                SalePurchaseResult = "successful_purchase";
            }
            else if (currentlyTryingToBuyBundle)
            {
                currentlyTryingToBuyBundle = false;
                BundlePurchaseResult = "successful_purchase";
            }
        }
        public void PurchaseFailedHandler(Product p, PurchaseFailureReason error)
        {
            if (currentlyTryingToBuySale)
            {
                currentlyTryingToBuySale = false;
                SalePurchaseResult = error.ToString();
            }
            else if (currentlyTryingToBuyBundle)
            {
                currentlyTryingToBuyBundle = false;
                BundlePurchaseResult = error.ToString();
            }

            Debug.Log("PurchaseFailed: " + error);
        }
        /// <summary>
        /// Only a restore started by TrackPurchaseRestoreClick updates PurchaseRestored. Because
        /// the flag is cleared, later restore events leave the value unchanged.
        /// </summary>
        public void PurchasesRestoredHandler(bool success)
        {
            if (currentlyTryingRestorePurchase)
            {
                currentlyTryingRestorePurchase = false;
                PurchaseRestored = success;
            }
        }

        #region IDisposable

        private bool disposedFlag = false;

        /// <summary>
        /// disposedFlag makes repeated calls do nothing. Unsubscription happens only when disposing
        /// is true, which Dispose() always passes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedFlag)
            {
                if (disposing)
                {
                    IAPController.Instance.Manager.OnInitialisationFailed -= InitializeFailedHandler;
                    IAPController.Instance.Manager.OnPurchaseHasFailed -= PurchaseFailedHandler;
                    IAPController.Instance.Manager.OnPurchaseSucceeded -= PurchaseSucceededHandler;
                    IAPController.Instance.Manager.OnPurchasesRestored -= PurchasesRestoredHandler;
                }
                disposedFlag = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
