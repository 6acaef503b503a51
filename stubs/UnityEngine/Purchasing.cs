// Stand-in for Unity IAP (UnityEngine.Purchasing) with a Google Play style store: purchases answer unpaid unless a test approves the next one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<string> productIds = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            return (T)(object)this;
        }

        // The stand-in store does not check receipts itself, so the key is not needed.
        public void SetPublicKey(string key)
        {
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            productIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.productIds.Select(id => new Product(id)).ToList());
            ServiceDriver.Later(() =>
            {
                if (store.products.all.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(store, store);
                }
            });
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition { id = id, storeSpecificId = id };
            // Every product gets the same fixed price string. Unity fills localizedPriceString
            // from the store's own product details.
            metadata = new ProductMetadata { localizedPriceString = "$0.99" };
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    class StandInStore : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;

        public StandInStore(IStoreListener listener, List<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            StandInBilling.Purchase(listener, product);
        }

        // This store has no platform extensions.
        public T GetExtension<T>()
        {
            return default(T);
        }
    }

    // Stand-in-only: the billing side of the store. Nothing is paid here, so a purchase fails unless a test approved it.
    public static class StandInBilling
    {
        static bool approveNext;
        static readonly HashSet<string> issued = new HashSet<string>();

        // Test-only: the next purchase is paid and gets a Google Play style receipt.
        public static void ApproveNextPurchase()
        {
            approveNext = true;
        }

        // Whether this billing stand-in issued a receipt with that signature.
        public static bool IsIssued(string signature)
        {
            return issued.Contains(signature);
        }

        internal static void Purchase(IStoreListener listener, Product product)
        {
            bool approved = approveNext;
            approveNext = false;
            Debug.Log("Store: purchase of " + product.definition.id + (approved ? " paid" : " not paid"));
            ServiceDriver.Later(() =>
            {
                if (!approved)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                // The signature is random bytes, not an RSA signature of the json made with the
                // store's key. It can be checked only with IsIssued, not with the public key.
                string signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
                issued.Add(signature);
                string json = new JObject
                {
                    ["orderId"] = "GPA." + token.Substring(0, 20),
                    ["productId"] = product.definition.storeSpecificId,
                    ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ["purchaseState"] = 0,
                    ["purchaseToken"] = token,
                }.ToString(Formatting.None);
                product.receipt = new JObject
                {
                    ["Store"] = "GooglePlay",
                    ["TransactionID"] = token,
                    ["Payload"] = new JObject { ["json"] = json, ["signature"] = signature }.ToString(Formatting.None),
                }.ToString(Formatting.None);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }

    // Unity IAP's JSON helper: objects become Dictionary<string, object>, arrays List<object>, numbers long or double.
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            try
            {
                return json == null ? null : Plain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array: return token.Select(Plain).ToList();
                default: return ((JValue)token).Value;
            }
        }
    }
}
