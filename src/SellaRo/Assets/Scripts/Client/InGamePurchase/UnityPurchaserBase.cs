/*
 * Sets up Unity IAP when the component wakes. Awake builds a store configuration, lets subclasses
 * add their products through AddProducts, creates a cross-platform receipt validator, and starts
 * asynchronous initialization with this object as the store listener. The store answers through
 * OnInitialized or OnInitializeFailed. On success the component keeps the store controller and
 * Apple extensions, logs the purchasable products, and sets Initialized. PurchaseProduct then
 * starts one purchase at a time, guarded by PurchaseInProgress, which OnPurchaseFailed clears,
 * while RestorePurchase acts only on iPhone players.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class UnityPurchaserBase : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Assigned in OnInitialized. PurchaseProduct dereferences it without a check, so a
        /// purchase should be started only once Initialized is true.
        /// </summary>
        protected IStoreController StoreController;
        /// <summary>
        /// Taken from the extension provider in OnInitialized; RestorePurchase uses it on iPhone
        /// only.
        /// </summary>
        private IAppleExtensions _appleExtensions;


        /// <summary>
        /// True only when running on Android with the module's Android store set to Google Play. It
        /// is assigned before AddProducts, so subclasses can read it there.
        /// </summary>
        protected bool _isGooglePlayStoreSelected;

        private string _lastTransationId;
        private string _lastReceipt;
        /// <summary>
        /// Set by PurchaseProduct and cleared here by OnPurchaseFailed, so only one
        /// InitiatePurchase is outstanding at a time.
        /// </summary>
        protected bool PurchaseInProgress;


        /// <summary>
        /// Turns true at the end of OnInitialized and false in OnInitializeFailed.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Built in Awake from both stores' tangle data and the application identifier, for
        /// subclasses to check receipts with.
        /// </summary>
        protected CrossPlatformValidator Validator;

        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Purchases the store reports as deferred go to OnDeferred, which only logs them.
            _appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
            Debug.Log("Available items:");
            foreach (var item in controller.products.all)
            {
                // Only products the store marks as purchasable are logged, each as one line of
                // title, description, currency, price, price string, transaction id and receipt
                // joined by " - ".
                if (item.availableToPurchase)
                {
                    Debug.Log(string.Join(" - ",
                        new[]
                        {
                            item.metadata.localizedTitle,
                            item.metadata.localizedDescription,
                            item.metadata.isoCurrencyCode,
                            item.metadata.localizedPrice.ToString(),
                            item.metadata.localizedPriceString,
                            item.transactionID,
                            item.receipt
                        }));
                }
            }

            // Set last, so once Initialized is true, StoreController and _appleExtensions are
            // assigned.
            Initialized = true;
        }

        /// <summary>
        /// Subclasses override this to handle a purchase. The base version returns Complete and
        /// does nothing else.
        /// </summary>
        public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            return PurchaseProcessingResult.Complete;
        }

        public virtual void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
            Debug.Log("Purchase failed: " + item.definition.id);
            Debug.Log(r);
            // Clearing the guard lets PurchaseProduct start a new purchase after a failure.
            PurchaseInProgress = false;
        }

        public virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            Initialized = false;
            Debug.Log("Billing failed to initialize!");
            // A reason not matched here gets only the generic log line above.
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    // Ask the user if billing is disabled in device settings.
                    Debug.Log("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    // Developer configuration error; check product metadata.
                    Debug.Log("No products available for purchase!");
                    break;
            }
        }

        public void Awake()
        {
            var module = StandardPurchasingModule.Instance();
            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
            var builder = ConfigurationBuilder.Instance(module);
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey(
                "YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            // Computed before AddProducts runs, so the hook can depend on it.
            _isGooglePlayStoreSelected =
                Application.platform == RuntimePlatform.Android
                &&
                module.androidStore == AndroidStore.GooglePlay;
            AddProducts(builder);
            Validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        /// <summary>
        /// Returns at once, after a log line, while another purchase is pending. The outcome
        /// arrives later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void PurchaseProduct(string productId)
        {
            if (PurchaseInProgress == true)
            {
                Debug.Log("Please wait, purchasing ...");
                return;
            }

            PurchaseInProgress = true;
            StoreController.InitiatePurchase(productId, "aDemoDeveloperPayload");
        }

        public void RestorePurchase()
        {
            // Other platforms return silently without contacting the store.
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return;
            }
            _appleExtensions.RestoreTransactions(OnTransactionsRestored);
        }

        private void OnTransactionsRestored(bool success)
        {
            // The same message is logged whatever the success flag says.
            Debug.Log("Transactions restored.");
        }

        private void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        /// <summary>
        /// Empty hook called from Awake before UnityPurchasing.Initialize. Products a subclass adds
        /// to the builder here are part of that initialization.
        /// </summary>
        protected virtual void AddProducts(ConfigurationBuilder builder)
        {
        }
    }
}
