// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing): a store that never
// charges. Every purchase is declined, and a restore has nothing to replay, unless a test's own
// call to MarkPaidForTest has marked the product as paid; that mark lasts until the store starts
// again.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public interface IPurchasingModule
	{
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ProductDefinition
	{
		public string id;
	}

	public class Product
	{
		public ProductDefinition definition;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> paid = new HashSet<string>();

		public static void MarkPaidForTest(string productId)
		{
			paid.Add(productId);
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			paid.Clear();
			Store store = new Store { listener = listener, products = builder.products };
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			internal IStoreListener listener;
			internal List<Product> products;

			public void InitiatePurchase(string productId)
			{
				Product product = products.Find(p => p.definition.id == productId);
				if (paid.Contains(productId))
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else
				{
					Debug.Log("Store: " + productId + " declined");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(object)this;
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				Debug.Log("Store: restore");
				foreach (Product product in products)
					if (paid.Contains(product.definition.id))
						listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				callback(true);
			}
		}
	}
}
