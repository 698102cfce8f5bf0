// Stand-in for Easy Mobile's runtime and in-app purchasing: the product list comes from the EM_Settings asset;
// the stand-in store answers unpaid, so a purchase fails and a restore finds nothing unless a test made the
// product owned.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    public static class RuntimeManager
    {
        #region Fields
        private static bool mInitialized;
        #endregion

        #region Init
        /// <summary>
        /// Only sets the flag that InAppPurchasing.IsInitialized reads; no service is started,
        /// unlike Easy Mobile's Init, which initializes its enabled modules.
        /// </summary>
        public static void Init()
        {
            mInitialized = true;
            Debug.Log("EasyMobile: runtime initialized (stand-in services)");
        }

        public static bool IsInitialized()
        {
            return mInitialized;
        }
        #endregion
    }

    public static class InAppPurchasing
    {
        #region Fields
        private static readonly HashSet<string> mOwned = new HashSet<string>();
        #endregion

        #region Events
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;
        public static event Action RestoreCompleted;
        #endregion

        #region Store
        public static bool IsInitialized()
        {
            return RuntimeManager.IsInitialized();
        }

        /// <summary>
        /// Answers within the call: PurchaseCompleted or PurchaseFailed runs before Purchase
        /// returns, while Easy Mobile raises them later, once the store replies.
        /// </summary>
        public static void Purchase(IAPProduct pProduct)
        {
            if (IsInitialized() && IsProductOwned(pProduct.Name))
            {
                Debug.Log("EasyMobile: purchase completed: " + pProduct.Name + " (" + pProduct.Id + ")");
                if (PurchaseCompleted != null)
                {
                    PurchaseCompleted(pProduct);
                }
                return;
            }
            Debug.Log("EasyMobile: purchase failed (unpaid): " + pProduct.Name + " (" + pProduct.Id + ")");
            if (PurchaseFailed != null)
            {
                PurchaseFailed(pProduct);
            }
        }

        public static void RestorePurchases()
        {
            Debug.Log("EasyMobile: restore completed, owned: [" + string.Join(", ", mOwned) + "]");
            if (RestoreCompleted != null)
            {
                RestoreCompleted();
            }
        }

        public static bool IsProductOwned(string pProductName)
        {
            return mOwned.Contains(pProductName);
        }

        // Only a test's own call makes a product owned (the store answers unpaid otherwise).
        // Nothing in the game or in the example calls it.
        public static void SetOwnedForTest(string pProductName, bool pOwned = true)
        {
            if (pOwned)
            {
                mOwned.Add(pProductName);
            }
            else
            {
                mOwned.Remove(pProductName);
            }
        }
        #endregion
    }

    public class EM_Settings : ScriptableObject
    {
        #region Fields
        private static EM_Settings mLoaded;

        public IAPSettings inAppPurchasing;
        #endregion

        #region Access
        public static IAPSettings InAppPurchasing
        {
            get
            {
                if (mLoaded == null)
                {
                    mLoaded = Resources.Load<EM_Settings>("EM_Settings");
                }
                return mLoaded.inAppPurchasing;
            }
        }
        #endregion
    }

    [Serializable]
    public class IAPSettings
    {
        public IAPProduct[] products;

        public IAPProduct[] Products { get { return products; } }
    }

    [Serializable]
    public class IAPProduct
    {
        public string name;
        public string id;

        public string Name { get { return name; } }
        public string Id { get { return id; } }
    }
}
