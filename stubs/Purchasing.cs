// Stand-in for Unity's purchasing service, not rebuilt here. Its store answers every purchase unpaid;
// only a test's own call may set UnityPurchasing.Approve.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public class ProductDefinition { public string id, storeSpecificId; }

    public class Product(string id)
    {
        public ProductDefinition definition = new() { id = id, storeSpecificId = id };
        public bool availableToPurchase = true;
    }

    public class PurchaseEventArgs(Product product) { public Product purchasedProduct = product; }

    public class ProductCollection
    {
        internal readonly List<Product> all = new();
        public Product WithID(string id) => all.Find(product => product.definition.id == id);
    }

    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() => new(); }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product(id));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public static class UnityPurchasing
    {
        public static bool Approve; // false: every purchase is declined

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unity IAP finishes initialisation asynchronously, but this stub calls OnInitialized
            // at once, inside Initialize.
            Store store = new(listener, builder.products);
            listener.OnInitialized(store, store);
        }

        class Store(IStoreListener listener, ProductCollection catalogue) : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly List<Product> bought = new();
            public ProductCollection products => catalogue;
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void InitiatePurchase(Product product)
            {
                if (!Approve)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                bought.Add(product);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// Replays ProcessPurchase only for products bought through this store object in this
            /// run, while Unity's Apple extension asks the App Store for past purchases.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                bought.ForEach(product => listener.ProcessPurchase(new PurchaseEventArgs(product)));
                callback(true);
            }
        }
    }
}
