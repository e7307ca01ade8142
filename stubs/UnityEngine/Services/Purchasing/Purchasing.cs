// Billing stand-in (replaces Unity IAP, UnityEngine.Purchasing): the store sells the products the game configures; a purchase is paid only when a test's own call sets UnityPurchasing.TestStore.Pays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum FakeStoreUIMode
	{
		Default,
		StandardUser,
		DeveloperUser
	}

	public enum AndroidStore
	{
		GooglePlay,
		AmazonAppStore,
		NotSpecified
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}

		public ProductMetadata()
			: this(string.Empty, string.Empty, string.Empty, string.Empty, 0m)
		{
		}

		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
		{
			this.definition = definition;
			this.metadata = metadata;
			this.availableToPurchase = availableToPurchase;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		public override string ToString()
		{
			return definition.id;
		}
	}

	public class ProductCollection
	{
		private readonly Product[] m_Products;

		internal ProductCollection(Product[] products)
		{
			m_Products = products;
		}

		public Product[] all { get { return m_Products; } }

		public Product WithID(string id)
		{
			return m_Products.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IStoreConfiguration
	{
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule, IGooglePlayConfiguration
	{
		private static StandardPurchasingModule s_Instance;

		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public AndroidStore androidStore { get; private set; }
		public string googlePublicKey { get; private set; }

		public static StandardPurchasingModule Instance()
		{
			if (s_Instance == null)
			{
				// The Android store is fixed to GooglePlay here, while Unity's module reads the
				// store chosen in the project's settings.
				s_Instance = new StandardPurchasingModule { androidStore = AndroidStore.GooglePlay };
			}
			return s_Instance;
		}

		public void SetPublicKey(string key)
		{
			googlePublicKey = key;
		}
	}

	public class ConfigurationBuilder
	{
		private readonly List<IPurchasingModule> m_Modules;
		private readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();

		private ConfigurationBuilder(List<IPurchasingModule> modules)
		{
			m_Modules = modules;
		}

		public HashSet<ProductDefinition> products { get { return m_Products; } }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			List<IPurchasingModule> modules = new List<IPurchasingModule> { first };
			modules.AddRange(rest);
			return new ConfigurationBuilder(modules);
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			foreach (IPurchasingModule module in m_Modules)
			{
				if (module is T)
				{
					return (T)(object)module;
				}
			}
			throw new ArgumentException("No binding for configuration type " + typeof(T));
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_Products.RemoveWhere(p => p.id == id);
			m_Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	// The store (a test hook): it sells every product the game configures, titled by the last part of its id unless
	// a test lists its metadata.
	public class TestStore
	{
		// Purchases are paid only when a test sets this; otherwise they fail with PaymentDeclined.
		public bool Pays;
		public readonly Dictionary<string, ProductMetadata> Products = new Dictionary<string, ProductMetadata>();
	}

	public static class UnityPurchasing
	{
		// A store that doesn't pay, made anew by PlayerHost.Reset; null: no store (PurchasingUnavailable).
		public static TestStore TestStore = new TestStore();

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			TestStore store = TestStore;
			if (store == null)
			{
				Later(listener, () => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
				return;
			}
			Product[] products = builder.products.Select(d =>
			{
				ProductMetadata metadata;
				if (!store.Products.TryGetValue(d.id, out metadata))
				{
					// Where a real store supplies metadata, an unlisted product here gets an empty
					// price and the id's text after its last dot as its title: "com.game.gems"
					// gives "gems", and an id with no dot keeps it whole.
					metadata = new ProductMetadata(string.Empty, d.id.Substring(d.id.LastIndexOf('.') + 1), string.Empty, string.Empty, 0m);
				}
				return new Product(d, metadata, true);
			}).ToArray();
			// Every product is made available above, so this fails only when the builder holds no
			// products, while Unity fails when the store offers none of those configured.
			if (!products.Any(p => p.availableToPurchase))
			{
				Later(listener, () => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
				return;
			}
			StoreController controller = new StoreController(listener, store, new ProductCollection(products));
			Later(listener, () => listener.OnInitialized(controller, controller));
		}

		// Store answers come on a later frame when the listener can run coroutines.
		internal static void Later(IStoreListener listener, Action action)
		{
			MonoBehaviour behaviour = listener as MonoBehaviour;
			if (behaviour != null && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.StartCoroutine(NextFrame(action));
			}
			else
			{
				action();
			}
		}

		private static IEnumerator NextFrame(Action action)
		{
			yield return null;
			action();
		}
	}

	internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private readonly IStoreListener m_Listener;
		private readonly TestStore m_Store;
		private readonly HashSet<Product> m_Pending = new HashSet<Product>();
		private static int s_TransactionCount;

		public StoreController(IStoreListener listener, TestStore store, ProductCollection products)
		{
			m_Listener = listener;
			m_Store = store;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(string productId, string payload)
		{
			Product product = products.WithID(productId);
			if (product == null)
			{
				product = new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata(), false);
			}
			InitiatePurchase(product, payload);
		}

		public void InitiatePurchase(Product product, string payload)
		{
			if (product == null || !product.availableToPurchase)
			{
				Fail(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (m_Pending.Contains(product))
			{
				Fail(product, PurchaseFailureReason.ExistingPurchasePending);
				return;
			}
			if (!m_Store.Pays)
			{
				Fail(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			// Fixed ids stand where a store's would: the first paid purchase since the process
			// started is "test-transaction-1", counted across every controller.
			s_TransactionCount++;
			product.transactionID = "test-transaction-" + s_TransactionCount;
			// The keys follow Unity IAP's unified receipt, but Store is "TestStore" and Payload is
			// the payload argument inserted as is, where Unity puts the store's own receipt data.
			product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload + "\"}";
			m_Pending.Add(product);
			UnityPurchasing.Later(m_Listener, () =>
			{
				if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
				{
					m_Pending.Remove(product);
				}
			});
		}

		public void ConfirmPendingPurchase(Product product)
		{
			m_Pending.Remove(product);
		}

		private void Fail(Product product, PurchaseFailureReason reason)
		{
			UnityPurchasing.Later(m_Listener, () => m_Listener.OnPurchaseFailed(product, reason));
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			if (this is T)
			{
				return (T)(object)this;
			}
			throw new ArgumentException("No extension of type " + typeof(T));
		}

		// The test store keeps no past purchases: a restore finds nothing and succeeds.
		public void RestoreTransactions(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}

		// The test store never defers a purchase, so the listener is kept but never called.
		private Action<Product> m_DeferredListener;

		public void RegisterPurchaseDeferredListener(Action<Product> callback)
		{
			m_DeferredListener = callback;
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Stands in for the project's generated receipt-validation key classes; the stand-in store has no keys.
	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class CrossPlatformValidator
	{
		private readonly byte[] m_GooglePublicKey;
		private readonly byte[] m_AppleRootCert;
		private readonly string m_AppBundleId;

		/// <summary>
		/// Only keeps its arguments and has no Validate, which in Unity IAP checks a receipt
		/// against these keys.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			m_GooglePublicKey = googlePublicKey;
			m_AppleRootCert = appleRootCert;
			m_AppBundleId = appBundleId;
		}
	}
}
