/*
 * Sells five Unity IAP products, four consumable money packs and one non-consumable that turns ads
 * off, and shows their localized prices on the panel's labels. The store controller and extension
 * provider are static, so the first panel instance starts initialization in Start and later
 * instances find it ready. OnInitialized caches price strings in StaticParams, so a later
 * instance's Awake can fill its labels at once. ProcessPurchase checks the receipt, then credits
 * money or turns off ads by matching the product id. Closing takes two calls: CloseInAppPanel
 * changes the animator state, and ClosePanel restores the menu state and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System;
using System.Collections.Generic;
using Assets.Scripts.Repository;

namespace Assets.Scripts
{
    public class InAppManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static so it outlives any one panel instance; Start and IsInitialized treat a non-null
        /// value as proof that initialization already finished.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;
        private Animator _animator;

        /// <summary>
        /// Animator integer parameter for the panel: Awake sets 0 and CloseInAppPanel sets 1.
        /// </summary>
        private readonly string UiState = "CommonUpgradePanelAnimState";

        /// <summary>
        /// Maps a Google Play store-specific id to the label that shows that product's price; built
        /// in Awake from the public Text fields.
        /// </summary>
        private Dictionary<string, Text> _texts;

        public Text TextMoney15000;

        /// <summary>
        /// Each product has a cross-store id, which code and ProcessPurchase use, plus one id per
        /// store, which is registered in InitializePurchasing.
        /// </summary>
        public const string pMoney15000 = "money_15000";
        public const string pMoney15000AppStore = "app_money_15000";
        public const string pMoney15000GooglePlay = "gp_money_15000";

        public Text TextMoney50000;

        public const string pMoney50000 = "money_50000";
        public const string pMoney50000AppStore = "app_money_50000";
        public const string pMoney50000GooglePlay = "gp_money_50000";

        public Text TextMoney180000;

        public const string pMoney180000 = "money_180000";
        public const string pMoney180000AppStore = "app_money_180000";
        public const string pMoney180000GooglePlay = "gp_money_180000";

        public Text TextMoney900000;

        public const string pMoney900000 = "money_900000";
        public const string pMoney900000AppStore = "app_money_900000";
        public const string pMoney900000GooglePlay = "gp_money_900000";

        public Text TextMoneyNoAds;

        public const string pNoAds = "no_ads";
        public const string pNoAdsAppStore = "app_no_ads";
        public const string pNoAdsGooglePlay = "gp_no_ads";

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _animator.SetInteger(UiState, 0);

            // Keys are only the Google Play ids, so FillMoneyTexts fills a label only when the
            // store reports that id as the product's store-specific id; other keys are skipped.
            _texts = new Dictionary<string, Text>();
            _texts.Add(pMoney15000GooglePlay, TextMoney15000);
            _texts.Add(pMoney50000GooglePlay, TextMoney50000);
            _texts.Add(pMoney180000GooglePlay, TextMoney180000);
            _texts.Add(pMoney900000GooglePlay, TextMoney900000);
            _texts.Add(pNoAdsGooglePlay, TextMoneyNoAds);

            // Set only after OnInitialized has cached prices. Without this call a later instance
            // would keep its default label text, because Start skips initialization when the
            // static controller already exists.
            if (StaticParams.IsInAppInit)
                FillMoneyTexts();
        }

        /// <summary>
        /// Copies each cached price string onto its label; TryGetValue skips keys that have no
        /// label.
        /// </summary>
        void FillMoneyTexts()
        {
            foreach (var text in StaticParams.MomeyTexts)
            {
                Text target;
                if (_texts.TryGetValue(text.Key, out target))
                    target.text = text.Value;
            }
        }

        void Start()
        {
            // A non-null static controller means an earlier instance already finished
            // initialization.
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
        }

        public void InitializePurchasing()
        {
            if (IsInitialized())
                return;

            // Each AddProduct links a cross-store id to its App Store and Google Play ids;
            // purchases are started and recognised by the cross-store id.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct(pMoney15000, ProductType.Consumable, new IDs
            {
                { pMoney15000AppStore, "AppleAppStore" },
                { pMoney15000GooglePlay, GooglePlay.Name }

            });

            builder.AddProduct(pMoney50000, ProductType.Consumable, new IDs
            {
                { pMoney50000AppStore, "AppleAppStore" },
                { pMoney50000GooglePlay, GooglePlay.Name }

            });

            builder.AddProduct(pMoney180000, ProductType.Consumable, new IDs
            {
                { pMoney180000AppStore, "AppleAppStore" },
                { pMoney180000GooglePlay, GooglePlay.Name }

            });

            builder.AddProduct(pMoney900000, ProductType.Consumable, new IDs
            {
                { pMoney900000AppStore, "AppleAppStore" },
                { pMoney900000GooglePlay, GooglePlay.Name }

            });

            // Registered as NonConsumable, so the store keeps ownership and a restore can deliver
            // it again.
            builder.AddProduct(pNoAds, ProductType.NonConsumable, new IDs
            {
                { pNoAdsAppStore, "AppleAppStore" },
                { pNoAdsGooglePlay, GooglePlay.Name }

            });

            // Initialization is asynchronous: the result arrives later on this instance through
            // OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// Takes the cross-store id. It does nothing if purchasing isn't ready or the product is
        /// unknown or unavailable; the outcome arrives later through ProcessPurchase or
        /// OnPurchaseFailed.
        /// </summary>
        public void BuyProductID(string productId)
        {
            try
            {
                if (IsInitialized())
                {
                    Product product = m_StoreController.products.WithID(productId);

                    if (product != null && product.availableToPurchase)
                    {
                        m_StoreController.InitiatePurchase(product);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                return;
            }

            // Apple restore runs only on iPhone and macOS players; on other platforms the method
            // returns with no action. Restored purchases come back through ProcessPurchase.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                });
            }
        }


        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.

            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

            // Rebuilt on each initialization and keyed by store-specific id, so on Google Play its
            // keys match the _texts keys; kept static for panels opened later.
            StaticParams.MomeyTexts = new Dictionary<string, string>();
            foreach (var product in controller.products.all)
            {
                StaticParams.MomeyTexts.Add(product.definition.storeSpecificId,
                    product.metadata.localizedPriceString);
            }
            FillMoneyTexts();
            // Set after the dictionary is complete, so a later Awake never reads a partly filled
            // cache.
            StaticParams.IsInAppInit = true;

            var apple = extensions.GetExtension<IAppleExtensions>();

            // Requests an Apple restore right after initialization; any restored non-consumable is
            // granted again through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                if (result) { }

            });
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }


        /// <summary>
        /// The receipt is checked with CrossPlatformValidator against the app identifier, and an
        /// IAPSecurityException grants nothing. Returning Complete in every case tells Unity IAP
        /// the transaction is finished, so it is not delivered again.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool validPurchase = true;

            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);
            try
            {
                var result = validator.Validate(args.purchasedProduct.receipt);
            }
            catch (IAPSecurityException)
            {
                validPurchase = false;
            }

            if (validPurchase)
            {
                // Matches the cross-store id with ordinal comparison; an id that matches none of
                // the five grants nothing.
                if (String.Equals(args.purchasedProduct.definition.id, pMoney15000, StringComparison.Ordinal))
                {
                    IncreaseMoney(15000);
                }
                else if (String.Equals(args.purchasedProduct.definition.id, pMoney50000, StringComparison.Ordinal))
                {
                    IncreaseMoney(50000);
                }
                else if (String.Equals(args.purchasedProduct.definition.id, pMoney180000, StringComparison.Ordinal))
                {
                    IncreaseMoney(180000);
                }
                else if (String.Equals(args.purchasedProduct.definition.id, pMoney900000, StringComparison.Ordinal))
                {
                    IncreaseMoney(900000);
                }
                else if (String.Equals(args.purchasedProduct.definition.id, pNoAds, StringComparison.Ordinal))
                {
                    // Turns ads off through the repository; a restore runs this branch again.
                    Repository.Repository.TurnOffShowAds();
                }
            }

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Adds the amount to the stored money for StaticParams.SelectedSide and refreshes the
        /// display. It needs an active object tagged Money that has a MoneyController, or the
        /// lookup chain throws.
        /// </summary>
        private static void IncreaseMoney(int money)
        {
            Repository.Repository.SaveMoneyGood(Repository.Repository.GetMoney(StaticParams.SelectedSide) + money);
            GameObject.FindGameObjectWithTag("Money").GetComponent<MoneyController>().UpdateMoney();
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
        }

        /// <summary>
        /// Only changes the animator parameter; the object stays alive until ClosePanel.
        /// </summary>
        public void CloseInAppPanel()
        {
            _animator.SetInteger(UiState, 1);
        }

        /// <summary>
        /// Returns the menu to the state saved by MenuSwithcer.OpenInApp, then destroys this panel
        /// object; the static store references remain.
        /// </summary>
        public void ClosePanel()
        {
            var ms = MenuSwithcer.GetInstance();

            ms.CloseInApp();
            Destroy(gameObject);}
    }

    /// <summary>
    /// Serializable field layout for a store receipt with store name, transaction id and payload;
    /// Payload below pairs a json string with its signature.
    /// </summary>
    [Serializable]
    public class Receipt
    {
        public String Store;
        public String TransactionID;
        public String Payload;
    }

    [Serializable]
    public class Payload
    {
        public String json;
        public String signature;
    }

}
