using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CompleteProject
{
    // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static, so a connection made by one Purchaser survives that component being destroyed.
        /// Start skips reinitializing while it is set.
        /// </summary>
        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        /// <summary>
        /// These IDs must match the products defined on each store. ProcessPurchase compares them
        /// ordinally, so case matters.
        /// </summary>
        private static string level1 = "level1";
        private static string level2 = "level2";
        private static string level3 = "level3";
        private static string level4 = "level4";
        private static string level5 = "level5";
        private static string level6 = "level6";
        private static string coin1 = "coin1";
        private static string coin2 = "coin2";
        private static string coin3 = "coin3";
        private static string coin4 = "coin4";
        private static string coin5 = "coin5";
        private static string coin6 = "coin6";
        private static string buyall2 = "buyall2";
        // Product identifiers for all products capable of being purchased: 
        // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
        // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
        // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

        // General product identifiers for the consumable, non-consumable, and subscription products.
        // Use these handles in the code to reference which product to purchase. Also use these values 
        // when defining the Product Identifiers on the store. Except, for illustration purposes, the 
        // kProductIDSubscription - it has custom Apple and Google identifiers. We declare their store-
        // specific mapping to Unity Purchasing's AddProduct, below.
        private static string kProductIDNonConsumable = "nonconsumable";
        private static string kProductIDSubscription = "subscription";

        // Apple App Store-specific product identifier for the subscription product.
        private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

        // Google Play Store-specific product identifier subscription product.
        private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

        // Start is called before the first frame update.
        void Start()
        {
            // If we haven't set up the Unity Purchasing reference
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }
        }

        // Fonction initialisant l'achat intégré
        public void InitializePurchasing()
        {
            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here.
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add a product to sell / restore by way of its identifier, associating the general identifier
            // with its store-specific identifiers.
            builder.AddProduct(level1, ProductType.Consumable);
            builder.AddProduct(level2, ProductType.Consumable);
            builder.AddProduct(level3, ProductType.Consumable);
            builder.AddProduct(level4, ProductType.Consumable);
            builder.AddProduct(level5, ProductType.Consumable);
            builder.AddProduct(level6, ProductType.Consumable);
            // Level and coin packs are consumable: each can be bought again, and every delivery
            // grants its reward again.
            builder.AddProduct(coin1, ProductType.Consumable);
            builder.AddProduct(coin2, ProductType.Consumable);
            builder.AddProduct(coin3, ProductType.Consumable);
            builder.AddProduct(coin4, ProductType.Consumable);
            builder.AddProduct(coin5, ProductType.Consumable);
            builder.AddProduct(coin6, ProductType.Consumable);
            // buyall2 is non-consumable, so the store remembers it and can redeliver it through
            // restore.
            builder.AddProduct(buyall2, ProductType.NonConsumable);
            // Continue adding the non-consumable product.
            builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);
            // And finish adding the subscription product. Notice this uses store-specific IDs, illustrating
            // if the Product ID was configured differently between Apple and Google stores. Also note that
            // one uses the general kProductIDSubscription handle inside the game - the store-specific IDs 
            // must only be referenced here. 
            builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs
        {
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });

            // Kick off the remainder of the set-up with an asynchrous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        /// <summary>
        /// Both references are set together only in OnInitialized. Before that, or after a failed
        /// start, every buy and restore stops here.
        /// </summary>
        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        /// <summary>
        /// Takes a raw product ID from the UI. An ID not registered above is only logged as not
        /// found in BuyProductID.
        /// </summary>
        public void Purchase(string tmp)
        {
            BuyProductID(tmp);
        }

        public void BuyNonConsumable()
        {
            // Buy the non-consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(kProductIDNonConsumable);
        }


        public void BuySubscription()
        {
            // Buy the subscription product using its the general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            // Notice how we use the general product identifier in spite of this ID being mapped to
            // custom store-specific identifiers above.
            BuyProductID(kProductIDSubscription);

        }


        void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // The product is null for any ID that was not added to the builder, or that
                    // this device's store does not know.
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }


        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                // Restore is explicit only on Apple platforms. Restored items arrive through
                // ProcessPurchase like new purchases, so buyall2 is granted again there.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }


        //  
        // --- IStoreListener
        //
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        /// <summary>
        /// No retry happens here. The references stay null, so the next Purchaser to run Start
        /// tries again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// Maps a delivered product ID to its reward. Rewards are applied synchronously before
        /// returning, because Complete tells the store the product was delivered and will not be
        /// sent again.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // A consumable product has been purchased by this user.
            if (String.Equals(args.purchasedProduct.definition.id, level1, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // Level packs add to profileLevel: level1 +3, level2 +6, level3 +8, level4 +12,
                // level5 +15, level6 +20.
                GameManager.instance.profileLevel += 3;
                mainmenucontroller.instance.LevelUpdate();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, level2, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.profileLevel += 6;
                mainmenucontroller.instance.LevelUpdate();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, level3, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.profileLevel += 8;
                mainmenucontroller.instance.LevelUpdate();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, level4, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.profileLevel += 12;
                mainmenucontroller.instance.LevelUpdate();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, level5, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.profileLevel += 15;
                mainmenucontroller.instance.LevelUpdate();
            }
            else if(String.Equals(args.purchasedProduct.definition.id, level6, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.profileLevel += 20;
                mainmenucontroller.instance.LevelUpdate();
            }
            //
            // COIN
            //
            else if (String.Equals(args.purchasedProduct.definition.id, coin1, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // Coin packs add 500,000; 1,000,000; 100,000,000; 500,000,000; 300,000,000,000;
                // and 1,000,000,000,000.
                GameManager.instance.coins += 500000;
                mainmenucontroller.instance.UpdateCoin();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coin2, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.coins += 1000000;
                mainmenucontroller.instance.UpdateCoin();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coin3, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.coins += 100000000;
                mainmenucontroller.instance.UpdateCoin();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coin4, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.coins += 500000000;
                mainmenucontroller.instance.UpdateCoin();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coin5, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // This literal and the one below exceed int's maximum of 2,147,483,647. For this
                // to compile, coins must be a type wider than int.
                GameManager.instance.coins += 300000000000;
                mainmenucontroller.instance.UpdateCoin();
            }
            else if(String.Equals(args.purchasedProduct.definition.id, coin6, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                GameManager.instance.coins += 1000000000000;
                mainmenucontroller.instance.UpdateCoin();
            }else if (String.Equals(args.purchasedProduct.definition.id, buyall2, StringComparison.Ordinal))
            {
                // Stores the BUYALL flag before UpKind runs, then runs Check only when the racket
                // kind is 2 after that call.
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("BUYALL", 1);
                racketcontroller.instance.UpKind();
                if (racketcontroller.instance.kind == 2)
                {
                    racketcontroller.instance.Check();
                }
                // The "ads" pref keeps ads off in later sessions. Hiding the banner covers the
                // current one.
                PlayerPrefs.SetInt("ads", 1);
                banner.instance.bannerView.Hide();

            }
            // Or ... the product is not recognized.
            else
            {
                // Unrecognized IDs still fall through to Complete, so the store treats them as
                // delivered and will not resend them.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }


        /// <summary>
        /// Logs the store-specific ID rather than the general one, so the log matches the ID shown
        /// on the store dashboard.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }
    }
}
