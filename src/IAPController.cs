/*
 * Wraps Unity IAP for the game's sales. AwakeSingleton registers every sale from PuzzlePurchases
 * and starts initialisation with the nested StoreManager as listener. Once
 * StoreManager.OnInitialized fills the controller's private store fields, lookups, prices and
 * purchases work. Before that, GetProduct returns null, so ownership reads false, prices stay
 * empty and titles fall back to localised names. Store answers flow back through StoreManager's
 * events, and each processed purchase or restore also raises OnPurchaseOrRestoreSucceeded.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases over Unity IAP. Ownership comes from the store's receipts only; the hidden
/// gesture's temporary full version lives in memory for this session.
/// </summary>
public class IAPController : WonderSingletonLazy<IAPController>
{
    /// <summary>
    /// The empty default delegates let both events be raised without a null check, even with no
    /// subscribers.
    /// </summary>
    public event Action OnPurchaseOrRestoreSucceeded = delegate { };
    public event Action OnPurchaseReady = delegate { };

    /// <summary>
    /// IAPLoadingScreen subscribes to this listener's events.
    /// </summary>
    public StoreManager Manager { get; private set; }

    /// <summary>
    /// Both fields are set only by StoreManager.OnInitialized, and IsInitialized needs both to be
    /// non-null.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensions;
    /// <summary>
    /// Set only by PurchaseTemporaly and never cleared, so it lasts as long as this instance.
    /// </summary>
    private bool temporaryFullVersion;

    protected override void AwakeSingleton()
    {
        // The listener has to exist before Initialize, which takes it as the target for every
        // store callback.
        Manager = new StoreManager(this);

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (WK_Sales sale in PuzzlePurchases.GetAllSales())
        {
            // Each product is registered under its cross-platform ID with per-store IDs, which is
            // the same ID GetProduct looks up.
            builder.AddProduct(sale.allPlatformsID, sale.type, sale.platformSpecificIDs);
        }
        // Initialisation is asynchronous, so the controller stays uninitialised until
        // OnInitialized or OnInitializeFailed arrives.
        UnityPurchasing.Initialize(Manager, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null && storeExtensions != null;
    }

    public bool IsSalePurchased(WK_Sales sale)
    {
        // The session unlock covers only the full version sale, so the package sales still need a
        // receipt.
        if (sale == PuzzlePurchases.fullversionSale && temporaryFullVersion)
        {
            return true;
        }
        Product product = GetProduct(sale);
        // A product that is missing before initialisation, unknown by ID, or without a receipt
        // counts as not bought.
        return product != null && product.hasReceipt;
    }

    public bool IsFullVersionPurchased()
    {
        return IsSalePurchased(PuzzlePurchases.fullversionSale);
    }

    public bool IsLogicVersionPurchased()
    {
        return IsSalePurchased(PuzzlePurchases.logicversionSale);
    }

    public bool IsRecreationVersionPurchased()
    {
        return IsSalePurchased(PuzzlePurchases.recreationversionSale);
    }

    public bool OnePackagePurchased()
    {
        // The full version is not counted here, only the two packages.
        return IsLogicVersionPurchased() || IsRecreationVersionPurchased();
    }

    public void BuySale(WK_Sales sale)
    {
        Product product = GetProduct(sale);
        // This covers both an uninitialised store, where the product is null, and a product the
        // store will not sell.
        if (product == null || !product.availableToPurchase)
        {
            // Answers at once so that whoever waits for the store (the loading screen) is released.
            Debug.Log("BuySale: " + sale.allPlatformsID + " cannot be bought now");
            // The reason is PurchasingUnavailable while the store is down and ProductUnavailable
            // otherwise, and the product passed on may be null.
            Manager.OnPurchaseFailed(product, IsInitialized() ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable);
            return;
        }
        // The result arrives later through StoreManager.ProcessPurchase or OnPurchaseFailed.
        storeController.InitiatePurchase(product);
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            // Failure is reported at once, so restore listeners do not wait for a store that never
            // started.
            Manager.RaisePurchasesRestored(false);
            return;
        }
        // Restored products arrive through ProcessPurchase; the callback only tells the result.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // iPhone and macOS players restore through the Apple extension, and every other
            // platform restores through the Google Play extension.
            storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(Manager.RaisePurchasesRestored);
        }
        else
        {
            storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(Manager.RaisePurchasesRestored);
        }
    }

    public string GetSalePrice(WK_Sales sale)
    {
        Product product = GetProduct(sale);
        // The price is empty when there is no product or the store will not sell it.
        return product != null && product.availableToPurchase ? product.metadata.localizedPriceString : string.Empty;
    }

    public string GetSaleTitle(WK_Sales sale)
    {
        Product product = GetProduct(sale);
        // The store's title is used when it has one; otherwise the localised fallback product name
        // is used.
        return product != null && !string.IsNullOrEmpty(product.metadata.localizedTitle) ? product.metadata.localizedTitle : TextLocalization.GetText(sale.fallbackProductName);
    }

    public string GetSaleDescription(WK_Sales sale)
    {
        Product product = GetProduct(sale);
        // The description falls back to the same fallback product name as the title, not to a text
        // of its own.
        return product != null && !string.IsNullOrEmpty(product.metadata.localizedDescription) ? product.metadata.localizedDescription : TextLocalization.GetText(sale.fallbackProductName);
    }

    public float GetCleanSalePrice(WK_Sales sale)
    {
        Product product = GetProduct(sale);
        // The result is 0 when there is no product, and the store's decimal price is cast to
        // float.
        return product != null ? (float)product.metadata.localizedPrice : 0f;
    }

    public string GetPriceCurrencyCode(WK_Sales sale)
    {
        Product product = GetProduct(sale);
        return product != null ? product.metadata.isoCurrencyCode : string.Empty;
    }

    /// <summary>
    /// The full version for this session only: kept in memory, never stored.
    /// </summary>
    public void PurchaseTemporaly()
    {
        temporaryFullVersion = true;
        Debug.Log("Full version unlocked for this session");
        // The same success event as a real purchase fires, so listeners react as if the product
        // were bought.
        OnPurchaseOrRestoreSucceeded();
    }

    private Product GetProduct(WK_Sales sale)
    {
        // WithID returns null for an ID the store does not know, as does a null sale or an
        // uninitialised store.
        return IsInitialized() && sale != null ? storeController.products.WithID(sale.allPlatformsID) : null;
    }

    /// <summary>
    /// The store listener: hands the store's answers to IAPController and to the paywall.
    /// </summary>
    public class StoreManager : IStoreListener
    {
        /// <summary>
        /// Like the controller's events, these start with empty delegates so they can be raised
        /// without subscribers.
        /// </summary>
        public event Action<InitializationFailureReason> OnInitialisationFailed = delegate { };
        public event Action<Product, PurchaseFailureReason> OnPurchaseHasFailed = delegate { };
        public event Action<PurchaseEventArgs> OnPurchaseSucceeded = delegate { };
        public event Action<bool> OnPurchasesRestored = delegate { };

        private readonly IAPController controller;

        public StoreManager(IAPController controller)
        {
            this.controller = controller;
        }

        public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
        {
            // The nested class can write its outer class's private fields.
            controller.storeController = storeController;
            controller.storeExtensions = extensions;
            // OnPurchaseReady is raised only after both fields are set, so listeners already see
            // IsInitialized as true.
            controller.OnPurchaseReady();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("IAP initialisation failed: " + error);
            // Nothing retries, so the store stays uninitialised and BuySale then answers with
            // PurchasingUnavailable.
            OnInitialisationFailed(error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("Purchased: " + e.purchasedProduct.definition.id);
            // StoreManager's listeners, such as the loading screen, hear of the purchase before
            // the controller's event fires.
            OnPurchaseSucceeded(e);
            controller.OnPurchaseOrRestoreSucceeded();
            // Complete finishes the transaction at once, and ownership is read afterwards from the
            // product's receipt.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // Besides the store, BuySale calls this directly, with a product that may be null.
            OnPurchaseHasFailed(product, reason);
        }

        /// <summary>
        /// This is the restore callback for both store extensions, and RestorePurchases calls it
        /// with false when the store is not up.
        /// </summary>
        public void RaisePurchasesRestored(bool success)
        {
            Debug.Log("Restore finished: " + success);
            OnPurchasesRestored(success);
        }
    }
}
