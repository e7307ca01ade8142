using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// The game's store: registers the real-money products of PurchaseCommon, has the game server
    /// check each purchase receipt and reports the outcome through its static events. One lives
    /// across scenes once the store has initialized.
    /// </summary>
    public class UnityPurchaser : UnityPurchaserBase
    {
        public static event Action<Product, string> PurchaseFailedHandler;
        public static event Action<Product, List<ClientRewardBase>> PurchaseSuccessHandler;
        public static event Action<InitializationFailureReason> InitializeFailedHandler;
        public static event Action<UnityPurchaser> InitializedHandler;
        public static event Action<string, string> NetworkErrorHandler;
        public static event Action<string> LogHandler;

        /// <summary>
        /// The user the receipts are sent for; set before a purchase.
        /// </summary>
        public static long UserId;

        /// <summary>
        /// Null until the store has initialized.
        /// </summary>
        public static UnityPurchaser Instance { get; private set; }

        private static bool _initializing;

        /// <summary>
        /// Starts the store set-up unless it is already running or done; the outcome comes through
        /// InitializedHandler or InitializeFailedHandler.
        /// </summary>
        public static void Initialize()
        {
            if (Instance != null || _initializing)
            {
                return;
            }
            _initializing = true;
            var purchaserObject = new GameObject("UnityPurchaser");
            DontDestroyOnLoad(purchaserObject);
            // The base Awake configures the products and asks the store to initialize.
            purchaserObject.AddComponent<UnityPurchaser>();
        }

        /// <summary>
        /// The products the store offers for sale.
        /// </summary>
        public Product[] GetAllProducts()
        {
            return StoreController.products.all.Where(p => p.availableToPurchase).ToArray();
        }

        public void PurchaseProduct(PurchaseCommon.RealMoneyProductType productType)
        {
            PurchaseProduct(PurchaseCommon.GetProductIdentifier(productType));
        }

        protected override void AddProducts(ConfigurationBuilder builder)
        {
            foreach (var productIdentifier in PurchaseCommon.GetProductIdentifiers())
            {
                builder.AddProduct(productIdentifier, ProductType.Consumable);
            }
        }

        public override void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            base.OnInitialized(controller, extensions);
            _initializing = false;
            Instance = this;
            if (InitializedHandler != null)
            {
                InitializedHandler(this);
            }
        }

        public override void OnInitializeFailed(InitializationFailureReason error)
        {
            base.OnInitializeFailed(error);
            _initializing = false;
            // Nothing is kept, so a later Initialize tries again.
            Destroy(gameObject);
            if (InitializeFailedHandler != null)
            {
                InitializeFailedHandler(error);
            }
        }

        public override void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
            base.OnPurchaseFailed(item, r);
            if (PurchaseFailedHandler != null)
            {
                PurchaseFailedHandler(item, r.ToString());
            }
        }

        /// <summary>
        /// The purchase stays pending in the store until the server has answered; a purchase whose
        /// receipt could not be sent is not confirmed, so the store hands it over again later.
        /// </summary>
        public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            Log("Validating the receipt of " + product.definition.id);
            var message = new ValidateInGamePurchaseReceiptMessage(new ValidateInGamePurchaseReceiptMessage.RequestData
            {
                UserId = UserId,
                ProductIdentifier = product.definition.id,
                Quantity = 1,
                TransactionIdentifier = product.transactionID ?? string.Empty,
                ReceiptPayload = product.receipt ?? string.Empty,
                Platform = Application.platform
            });
            HttpMessageManager.SendHttpMessage(message,
                response => OnReceiptValidated(product, response),
                (error, errorDetails) => OnValidateNetworkError(error, errorDetails));
            return PurchaseProcessingResult.Pending;
        }

        private void OnReceiptValidated(Product product, ValidateInGamePurchaseReceiptMessage.ResponseData response)
        {
            StoreController.ConfirmPendingPurchase(product);
            PurchaseInProgress = false;
            if (response.Result)
            {
                Log("Receipt accepted for " + product.definition.id);
                if (PurchaseSuccessHandler != null)
                {
                    PurchaseSuccessHandler(product, response.PurchasedItems);
                }
            }
            else
            {
                Log("Receipt rejected for " + product.definition.id + ": " + response.ErrorMessage);
                if (PurchaseFailedHandler != null)
                {
                    PurchaseFailedHandler(product, response.ErrorMessage);
                }
            }
        }

        private void OnValidateNetworkError(string error, string errorDetails)
        {
            PurchaseInProgress = false;
            if (NetworkErrorHandler != null)
            {
                NetworkErrorHandler(error, errorDetails);
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private static void Log(string message)
        {
            if (LogHandler != null)
            {
                LogHandler(message);
            }
        }
    }
}
