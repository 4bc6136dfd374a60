// Stand-in for the app store behind Unity IAP (no store is available here). Product metadata comes from
// catalog.json beside this assembly. Every purchase answers unpaid; only a test's own MarkOwnedForTest call
// makes a product owned, at the next initialise, which (as Google Play does) and a restore hand each owned
// product to ProcessPurchase. The store answers after a short round trip (Latency seconds of unscaled time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        private static readonly HashSet<string> ownedForTest = new HashSet<string>();
        private static readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();
        private const float Latency = 0.25f;

        // Host.Reset forgets the marks and drops unanswered store calls.
        static StoreStandIn()
        {
            Host.FrameTick += RunPending;
            Host.Resetting += () =>
            {
                ownedForTest.Clear();
                pending.Clear();
            };
        }

        // Tests only: the product counts as bought (hasReceipt) from the next initialise on.
        public static void MarkOwnedForTest(string productId)
        {
            ownedForTest.Add(productId);
        }

        private static string CatalogPath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(StoreStandIn).Assembly.Location), "UnityEngine.Purchasing", "catalog.json"); }
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Dictionary<string, JsonElement> catalog = LoadCatalog();
            Product[] products = builder.products.Select(d => CreateProduct(d, catalog)).ToArray();
            Debug.Log("Store: initialising " + products.Length + " products");
            Later(() =>
            {
                // Initialising fails with NoProductsAvailable unless at least one requested id is
                // in the catalog, so a missing or empty catalog.json makes every initialise fail.
                if (products.Any(p => p.availableToPurchase))
                {
                    Store store = new Store(listener, new ProductCollection(products));
                    listener.OnInitialized(store, store);
                    store.DeliverOwned();
                }
                else
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
            });
        }

        private static Dictionary<string, JsonElement> LoadCatalog()
        {
            Dictionary<string, JsonElement> catalog = new Dictionary<string, JsonElement>();
            if (!File.Exists(CatalogPath))
            {
                Debug.LogWarning("Store: no catalog at " + CatalogPath);
                return catalog;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(CatalogPath)))
            {
                foreach (JsonElement entry in doc.RootElement.GetProperty("products").EnumerateArray())
                {
                    catalog[entry.GetProperty("id").GetString()] = entry.Clone();
                }
            }
            return catalog;
        }

        private static Product CreateProduct(ProductDefinition definition, Dictionary<string, JsonElement> catalog)
        {
            Product product = new Product { definition = definition };
            if (catalog.TryGetValue(definition.id, out JsonElement entry))
            {
                product.availableToPurchase = true;
                product.metadata.localizedTitle = entry.GetProperty("title").GetString();
                product.metadata.localizedDescription = entry.GetProperty("description").GetString();
                product.metadata.localizedPrice = entry.GetProperty("price").GetDecimal();
                product.metadata.localizedPriceString = entry.GetProperty("priceString").GetString();
                product.metadata.isoCurrencyCode = entry.GetProperty("currency").GetString();
            }
            product.hasReceipt = ownedForTest.Contains(definition.id);
            return product;
        }

        private static void Later(Action action)
        {
            pending.Add(new KeyValuePair<float, Action>(Time.unscaledTime + Latency, action));
        }

        private static void RunPending()
        {
            KeyValuePair<float, Action>[] due = pending.Where(p => p.Key <= Time.unscaledTime).ToArray();
            pending.RemoveAll(p => p.Key <= Time.unscaledTime);
            foreach (KeyValuePair<float, Action> p in due)
            {
                p.Value();
            }
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " declined, nothing is paid here");
                // Every purchase fails with PaymentDeclined one Latency later, where a real store
                // would take payment and call ProcessPurchase.
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                // The same object serves as both the Apple and the Google Play extension,
                // whichever store would be in use.
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: restoring " + products.all.Count(p => p.hasReceipt) + " owned products");
                Later(() =>
                {
                    DeliverOwned();
                    // The restore always reports success, after handing each product marked owned
                    // for a test to ProcessPurchase.
                    callback(true);
                });
            }

            public void DeliverOwned()
            {
                foreach (Product product in products.all.Where(p => p.hasReceipt))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
        }
    }
}
