/*
 * Sells and restores a single non-consumable no-ads product through Unity IAP, with the singleton
 * acting as its own store listener. Creating the instance starts store initialization, and
 * OnInitialized then keeps the controller that buying and restoring use. A processed no-ads
 * purchase sets the NoAds preference, which getAdType reads.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// The no-ads purchase through Unity IAP. A completed purchase or restore is kept in the
    /// "NoAds" preference.
    /// </summary>
    public class IAPManager : IStoreListener {
        public const string NO_ADS = "no_ads";
        public static IAPManager Instance { get; } = new IAPManager();
        private IStoreController controller;

        private IAPManager() {
            UnityPurchasing.Initialize(this, new Product(NO_ADS, ProductType.NonConsumable));
        }

        public void OnInitialized(IStoreController controller) {
            this.controller = controller;
        }

        /// <summary>
        /// The controller stays null until OnInitialized has run, so this and RestoreNoAds need the
        /// store to have initialized first.
        /// </summary>
        public void BuyNoAds() {
            controller.InitiatePurchase(NO_ADS);
        }

        public void RestoreNoAds() {
            controller.RestoreTransactions(result => Debug.Log("Restore finished: " + result));
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
            if (e.purchasedProduct.id == NO_ADS) {
                PlayerPrefs.SetInt("NoAds", 1);
                Debug.Log("No ads purchased");
            }
            // Complete is returned for every product, including ones other than no-ads.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
            Debug.Log("Purchase failed: " + reason);
        }

        /// <summary>
        /// 0 when no-ads is owned, otherwise 2 (banner and interstitial).
        /// </summary>
        public int getAdType() {
            // An unset NoAds preference reads as 0, so ads stay on (2) until a purchase or restore
            // is processed.
            return PlayerPrefs.GetInt("NoAds") == 1 ? 0 : 2;
        }
    }
}
