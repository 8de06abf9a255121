/*
 * Connects the shop table to Unity IAP. Start registers the shop entries whose buy type ends in
 * "consumable" as store products. The store's OnInitialized callback then stores the controller
 * and extensions the other methods need. Until that happens, buying and restoring only log, and
 * lookups return null or false. A completed purchase is matched back to its shop entry by store
 * id, and that entry's bonus JSON is granted.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class CPurchaser : MonoBehaviour, IStoreListener
{
    public static CPurchaser instance = null;

    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    private void Start()
    {
        if (storeController == null)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // EndsWith("consumable") matches both "consumable" and "non-consumable", so entries
            // with buy types such as "gem-" or "gem+" are left out.
            foreach (CShopMasterValue value in DShopMaster.shopTable.Values.Where(s => s.buyType.EndsWith("consumable")))
            {
                // The shop link serves as the store product id. Exactly "consumable" maps to
                // Consumable, and every other matched type maps to NonConsumable.
                builder.AddProduct(value.shopLink, value.buyType == "consumable" ? ProductType.Consumable : ProductType.NonConsumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }
    }

    public void BuyProduct(string productId)
    {
        if (storeController == null)
        {
            Debug.Log("BuyProduct FAIL. Not initialized.");
            return;
        }

        Product product = storeController.products.WithID(productId);
        // A product can be registered yet unavailable, so both conditions are checked before the
        // purchase starts.
        if (product != null && product.availableToPurchase)
            storeController.InitiatePurchase(product);
        else
            Debug.Log("BuyProduct FAIL. Product not found or not available: " + productId);
    }

    public ProductMetadata GetProductMetaData(string productId)
    {
        if (storeController == null)
            return null;

        Product product = storeController.products.WithID(productId);
        return product != null ? product.metadata : null;
    }

    public bool HasReceipt(string productId)
    {
        if (storeController == null)
            return false;

        Product product = storeController.products.WithID(productId);
        return product != null && product.hasReceipt;
    }

    public void RestorePurchase()
    {
        if (storeController == null)
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring goes through the Apple extension, and its result is only logged.
        storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("RestorePurchases result: " + result));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;
        // First throws InvalidOperationException when no shop entry has this store id. After the
        // bonus is added, returning Complete tells the store the purchase needs no further
        // processing.
        CShopMasterValue value = DShopMaster.shopTable.Values.First(s => s.shopLink == productId);
        CBonus.instance.AddBonusFromJsON(value.bonusJSON);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: Product: '{0}', PurchaseFailureReason: {1}", product.definition.id, failureReason));
    }
}
