// Stands in for Unity IAP 1.x: UnityEngine.Purchasing (IStoreListener, IStoreController, IExtensionProvider,
// IAppleExtensions, StandardPurchasingModule, ConfigurationBuilder, UnityPurchasing, Product and its
// definition/metadata/collection, the enums) and UnityEngine.Purchasing.Security (CrossPlatformValidator,
// IAPSecurityException, and the project-generated GooglePlayTangle/AppleTangle).
// The store answers UNPAID: every configured product is available, none has a receipt (nothing is owned),
// every purchase fails with PaymentDeclined, and no receipt validates. Only a test's own call to the hook
// FakeStore.NextPurchaseSucceeds changes the outcome of the next purchase. FakeStore records what the game
// asked (ConfiguredProducts, PurchasesInitiated); FakeStore.Reset() clears it all.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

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
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule s_instance;
		public static StandardPurchasingModule Instance()
		{
			if(s_instance == null) s_instance = new StandardPurchasingModule();
			return s_instance;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public override bool Equals(object obj) { ProductDefinition o = obj as ProductDefinition; return o != null && o.id == id; }
		public override int GetHashCode() { return id.GetHashCode(); }
	}

	/// <summary>What the store tells about a product. The stand-in store knows no prices: left empty unless a test sets them.</summary>
	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
		public ProductMetadata() : this(string.Empty, string.Empty, 0m) { }
		public string localizedPriceString { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		readonly List<Product> m_products;
		internal ProductCollection(List<Product> products) { m_products = products; }
		public Product[] all { get { return m_products.ToArray(); } }
		public Product WithID(string id) { return m_products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public class ConfigurationBuilder
	{
		readonly HashSet<ProductDefinition> m_products = new HashSet<ProductDefinition>();

		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public HashSet<ProductDefinition> products { get { return m_products; } }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The stand-in is no particular store; a product's store-specific id is its own id.
			m_products.Add(new ProductDefinition(id, id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			FakeStore.Initialize(listener, builder);
		}
	}

	/// <summary>
	/// The store behind UnityPurchasing: answers unpaid. Records for tests: ConfiguredProducts (every product
	/// the game configured), PurchasesInitiated (product ids, in order).
	/// Test hook: NextPurchaseSucceeds = true makes the next InitiatePurchase deliver the product through
	/// ProcessPurchase with a receipt set (it resets itself after one use); such a receipt still does not
	/// validate.
	/// </summary>
	public static class FakeStore
	{
		public static readonly List<ProductDefinition> ConfiguredProducts = new List<ProductDefinition>();
		public static readonly List<string> PurchasesInitiated = new List<string>();
		public static bool NextPurchaseSucceeds;
		public static IStoreController Controller { get; private set; }

		static int s_transactions;

		public static void Reset()
		{
			ConfiguredProducts.Clear();
			PurchasesInitiated.Clear();
			NextPurchaseSucceeds = false;
			Controller = null;
			s_transactions = 0;
		}

		internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach(ProductDefinition definition in builder.products)
			{
				ConfiguredProducts.Add(definition);
				products.Add(new Product(definition, new ProductMetadata()));
			}
			if(products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Controller = new Store(new ProductCollection(products), listener);
			listener.OnInitialized(Controller, new Extensions());
		}

		class Store : IStoreController
		{
			readonly IStoreListener m_listener;
			public Store(ProductCollection products, IStoreListener listener) { this.products = products; m_listener = listener; }
			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				PurchasesInitiated.Add(product.definition.id);
				if(!NextPurchaseSucceeds)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				NextPurchaseSucceeds = false;
				s_transactions++;
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"standin-" + s_transactions + "\",\"Payload\":\"\"}";
				PurchaseProcessingResult result = m_listener.ProcessPurchase(new PurchaseEventArgs(product));
				// A finished consumable is used up; other products keep their receipt (owned).
				if(result == PurchaseProcessingResult.Complete && product.definition.type == ProductType.Consumable) product.receipt = null;
			}
		}

		class Extensions : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

			// Nothing was ever bought, so nothing is restored: no ProcessPurchase follows.
			public void RestoreTransactions(Action<bool> callback)
			{
				if(callback != null) callback(true);
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException() { }
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
	}

	/// <summary>Receipt check. No key is held here, so no receipt validates: Validate always throws.</summary>
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("Receipt not validated: no store key is present.");
		}
	}

	/// <summary>Generated by Unity IAP's obfuscator from the app's own Google Play key; no key is made here.</summary>
	public static class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	/// <summary>Generated by Unity IAP's obfuscator from Apple's root certificate; no key is made here.</summary>
	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}
}
