// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): a billing service that answers unpaid. The store
// initializes with the products it is given, all available, and every purchase fails as declined. Only the
// fake store (StandardPurchasingModule.useFakeStoreAlways, which only a test sets) completes a purchase, with
// a fake receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		public bool useFakeStoreAlways { get; set; }

		public static StandardPurchasingModule Instance()
		{
			return s_Instance;
		}
	}

	public class ConfigurationBuilder
	{
		readonly IPurchasingModule[] m_Modules;
		internal readonly List<Product> products = new List<Product>();

		ConfigurationBuilder(IPurchasingModule[] modules)
		{
			m_Modules = modules;
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder(new[] { first }.Concat(rest).ToArray());
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is dropped here, while Unity IAP keeps it in the product's
			// definition.
			products.Add(new Product(id));
			return this;
		}

		internal bool fakeStore
		{
			get { return m_Modules.OfType<StandardPurchasingModule>().Any(m => m.useFakeStoreAlways); }
		}
	}

	public class Product
	{
		internal Product(string id)
		{
			this.id = id;
		}

		internal string id { get; private set; }

		public bool availableToPurchase
		{
			// This is always true in this stub, while in Unity IAP it depends on what the store
			// reports for the product.
			get { return true; }
		}

		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly List<Product> m_Products;

		internal ProductCollection(List<Product> products)
		{
			m_Products = products;
		}

		public Product WithID(string id)
		{
			return m_Products.FirstOrDefault(p => p.id == id);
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

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);

		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public abstract class UnityPurchasing
	{
		/// The store answers at once.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder);
			// OnInitialized is called before Initialize returns, while Unity IAP reports
			// initialization later, asynchronously.
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider
		{
			readonly IStoreListener m_Listener;
			readonly bool m_Fake;

			public Store(IStoreListener listener, ConfigurationBuilder builder)
			{
				m_Listener = listener;
				m_Fake = builder.fakeStore;
				products = new ProductCollection(builder.products);
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				if (!m_Fake)
				{
					// Outside the fake store, every purchase is declined here without any store
					// flow, while Unity IAP opens the store's purchase dialog.
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
				m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}
