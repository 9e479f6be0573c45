/*
 * Sets up in-app purchasing with one non-consumable product at Start and keeps the store
 * controller and extensions that initialisation hands back. Buying and restoring both use these,
 * so they need initialisation to have finished. A processed purchase of that product saves noAds,
 * sets GameManager's flag and updates the home screen's button. Every purchase, of any product, is
 * reported as Complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
	// The product that UIManager.CALLBACK_BUTTON_OnClickNoAds buys.
	public const string NoAdsProductId = "com.obrevik.dunkhit.removeads";

	public static IAPManager instance;

	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(NoAdsProductId, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyProductID(string productId)
	{
		storeController.InitiatePurchase(productId);
	}

	public void RestorePurchases()
	{
		// The restore result is passed to an empty callback and is not checked.
		storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result => { });
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensionProvider = extensions;
	}

	// A purchase or a restore of the no-ads product removes the ads from the next start.
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (args.purchasedProduct.definition.id == NoAdsProductId)
		{
			// Saved as 1, so the flag is still there after a restart.
			PlayerPrefs.SetInt("noAds", 1);
			GameManager.instance.noAds = true;
			UIManager.instance.SetNoAdsButton();
		}
		// Complete tells the purchasing library that this purchase has been handled and needs no
		// further delivery.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
	}
}
