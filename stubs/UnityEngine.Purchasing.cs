// Stand-in for Unity IAP (namespace UnityEngine.Purchasing) and the store's billing behind it. The
// store is unpaid: a purchase fails and there is nothing to restore. Only a test's own call to
// Store.SetPaid makes it take payment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }

    public class Product {
        public string id;
        public ProductType type;
        public Product(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct;
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController {
        void InitiatePurchase(string productId);
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing {
        public static void Initialize(IStoreListener listener, params Product[] products) {
            // OnInitialized runs before Initialize returns and there is no failure path, while
            // Unity IAP initializes asynchronously and can report a failure instead.
            listener.OnInitialized(new Store(listener, products));
        }
    }

    public class Store : IStoreController {
        private static bool paid = false;
        private readonly IStoreListener listener;
        private readonly Product[] products;
        private readonly List<Product> owned = new List<Product>();

        internal Store(IStoreListener listener, Product[] products) { this.listener = listener; this.products = products; }

        /// <summary>For tests only: whether the billing takes payment.</summary>
        public static void SetPaid(bool value) { paid = value; }

        public void InitiatePurchase(string productId) {
            Product product = products.FirstOrDefault(p => p.id == productId);
            if (product == null || !paid) {
                listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                return;
            }
            owned.Add(product);
            // The returned result is ignored, so a Pending answer is treated like Complete,
            // whereas Unity IAP delivers a pending purchase again until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public void RestoreTransactions(Action<bool> callback) {
            foreach (Product product in owned) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            callback(true);
        }
    }
}
