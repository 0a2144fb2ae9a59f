// Stand-in for Unity IAP's UnityEngine.Purchasing (billing stand-in answers unpaid: a purchase succeeds only after StandInStore.ApprovePurchase for that product).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, builder.products);
			// Calls OnInitialized at once with every added product. Unity IAP initializes
			// asynchronously and can call OnInitializeFailed instead.
			listener.OnInitialized(store, store);
		}
	}

	public class ProductCollection
	{
		readonly List<Product> all;

		internal ProductCollection(List<Product> products) { all = products; }

		public Product WithID(string id) => all.Find(p => p.definition.id == id);
	}

	public class Product
	{
		internal Product(string id) { definition = new ProductDefinition(id); }

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Always true here. In Unity IAP it follows what the store reports.
		/// </summary>
		public bool availableToPurchase => true;
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id) { this.id = id; }

		public string id { get; }
		public string storeSpecificId => id;
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Always empty here. Unity IAP gives the store's localized price.
		/// </summary>
		public string localizedPriceString => "";
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

		public Product purchasedProduct { get; }
	}

	public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static readonly List<string> approved = new List<string>();

		public static void ApprovePurchase(string productId) => approved.Add(productId);

		readonly IStoreListener listener;

		internal StandInStore(IStoreListener listener, List<Product> products)
		{
			this.listener = listener;
			this.products = new ProductCollection(products);
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(Product product)
		{
			if (approved.Remove(product.definition.id)) listener.ProcessPurchase(new PurchaseEventArgs(product));
			else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;

		/// <summary>
		/// Answers false without restoring anything. Unity IAP's Apple extension reports the
		/// restore's outcome.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback) => callback(false);
	}
}
