/*
 * Registers a consumable refresh product and a non-consumable ad-removal product with Unity IAP at
 * Start, keeps the store controller once initialisation succeeds, and starts purchases through it.
 * Grants happen in ProcessPurchase: refresh adds five reset items through ResetButton, and ad
 * removal calls AdsManager. Failures are only logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys through Unity IAP. A product is granted only in ProcessPurchase, so a failed purchase
/// grants nothing.
/// </summary>
public class InappPurchaseManager : MonoBehaviour, IStoreListener
{
    public static InappPurchaseManager instance;
    public const string refreshProduct = "refresh";
    public const string removeAdsProduct = "remove_ads";
    /// <summary>
    /// The number of reset items one refresh purchase grants.
    /// </summary>
    private const int refreshCount = 5;
    private IStoreController controller;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(refreshProduct, ProductType.Consumable);
        builder.AddProduct(removeAdsProduct, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        // Until OnInitialized has run, controller is null and every purchase is refused with a log
        // line.
        Product product = controller == null ? null : controller.products.WithID(productId);
        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("purchase: " + productId + " is not available");
            return;
        }

        controller.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("purchase: initialisation failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        if (id == refreshProduct)
        {
            ResetButton.instance.AddResetItem(refreshCount);
        }
        else if (id == removeAdsProduct)
        {
            AdsManager.instance.RemoveAds();
        }

        Debug.Log("purchase: " + id + " granted");
        // Complete tells Unity IAP the grant is finished, so the purchase is not left pending.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("purchase: " + product.definition.id + " failed: " + reason);
    }
}
