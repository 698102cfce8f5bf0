/*
 * Keeps an in-memory list of owned store products and wraps Easy Mobile purchasing for the rest of
 * the game. The list is filled in three ways: a check at start-up, a pass after a restore
 * completes, and each completed purchase. Callers start a purchase or restore by product Id, then
 * learn the outcome through onPurchaseSuccess or onRestoreSuccess. Ownership queries read only
 * this cached list. The store event handlers are attached in OnEnable and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using EasyMobile;
using Utilities.Pattern;
using UnityEngine;
using Utilities.Common;

namespace DALVILIO
{
    public class IAPManager : NB_Singleton<IAPManager>
    {
        /// <summary>
        /// Every add is guarded by Contains, so a product appears at most once.
        /// </summary>
        private List<IAPProduct> mOwnedProducts = new List<IAPProduct>();
        public System.Action<IAPProduct> onPurchaseSuccess;
        public System.Action onRestoreSuccess;

        void Start()
        {
            // The runtime is initialised before any ownership check is made.
            if (!RuntimeManager.IsInitialized())
                RuntimeManager.Init();
            StartCoroutine(IECheckOwnProduct());
        }

        void OnEnable()
        {
            InAppPurchasing.PurchaseCompleted += OnPurchaseCompleted;
            InAppPurchasing.PurchaseFailed += OnPurchaseFailed;
            InAppPurchasing.RestoreCompleted += OnRestoreCompleted;
        }

        void OnDisable()
        {
            InAppPurchasing.PurchaseCompleted -= OnPurchaseCompleted;
            InAppPurchasing.PurchaseFailed -= OnPurchaseFailed;
            InAppPurchasing.RestoreCompleted -= OnRestoreCompleted;
        }

        private IEnumerator IECheckOwnProduct()
        {
            // If purchasing is not ready, this waits a single 0.5 s and then continues. It does
            // not check readiness again.
            if (!InAppPurchasing.IsInitialized())
                yield return new WaitForSeconds(0.5f);

            var iapProducts = EM_Settings.InAppPurchasing.Products;
            if (iapProducts == null || iapProducts.Length == 0)
                yield break;

            foreach (var immutableProduct in iapProducts)
            {
                if (InAppPurchasing.IsProductOwned(immutableProduct.Name) && !mOwnedProducts.Contains(immutableProduct))
                    mOwnedProducts.Add(immutableProduct);
            }
        }

        private void OnRestoreCompleted()
        {
            StartCoroutine(IECompleteRestore());
        }

        private IEnumerator IECompleteRestore()
        {
            // Polls every half second until no native alert is open, so the completion alert below
            // never opens on top of another one.
            while (NativeUI.IsShowingAlert())
            {
                yield return new WaitForSeconds(0.5f);
            }           

            var iapProducts = EM_Settings.InAppPurchasing.Products;
            if (iapProducts != null && iapProducts.Length != 0)
            {
                foreach (var immutableProduct in iapProducts)
                {
                    if (InAppPurchasing.IsProductOwned(immutableProduct.Name) && !mOwnedProducts.Contains(immutableProduct))
                        mOwnedProducts.Add(immutableProduct);
                }
            }

            onRestoreSuccess.Raise();
            var message = NativeUI.Alert("Restore Completed", "Your purchases have been restored successfully.");
        }

        private void OnPurchaseFailed(IAPProduct pProduct)
        {
        }

        private void OnPurchaseCompleted(IAPProduct pProduct)
        {
            // A repeat purchase, or a product already found at start-up, is not added again.
            if (!mOwnedProducts.Contains(pProduct))
                mOwnedProducts.Add(pProduct);

            onPurchaseSuccess.Raise(pProduct);
        }

        public void RestorePurchase()
        {
            InAppPurchasing.RestorePurchases();
        }     

        /// <summary>
        /// Matches on Id, while the ownership checks above use Name. Returns null when no product
        /// matches.
        /// </summary>
        public IAPProduct GetProduct(string pId)
        {       
            foreach (IAPProduct iapProduct in EM_Settings.InAppPurchasing.Products)
            {
                if (iapProduct.Id.Equals(pId))
                    return iapProduct;
            }
            return null;
        }

        /// <summary>
        /// An unknown id does nothing and raises no callback.
        /// </summary>
        public void Purchase(string pid)
        {
            var product = GetProduct(pid);
            if (product != null)
                InAppPurchasing.Purchase(product);            
        }

        /// <summary>
        /// Reflects only what the cached list holds. A product owned in the store but not yet seen
        /// by a check or a purchase reads as false.
        /// </summary>
        public bool CheckOwnedProduct(string pId)
        {
            foreach (var product in mOwnedProducts)
            {
                if (product.Id == pId)
                    return true;
            }

            return false;
        }
    }
}
