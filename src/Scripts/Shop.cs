/*
 * Connects ShopItem children to Unity IAP. At Start the Shop collects them, each item adds its
 * product ID to a ConfigurationBuilder, and then purchasing is initialized. Store callbacks are
 * sent back to the item with the matching ID. IShopItem defines the callbacks an item receives.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public interface IShopItem
{
    void OnPurchaseStart();
    void OnPurchaseSuccessfull();
    void OnPurchaseFailed();

    void OnRegister(Shop shop);
}

public class Shop : MonoBehaviour, IStoreListener
{

    ShopItem[] items;
    ConfigurationBuilder builder;
    IStoreController controller;


    void InitializePurchasing()
    {
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < items.Length; i++)
        {
            // Items must register before Initialize, because the builder's product list is handed
            // over then.
            items[i].OnRegister(this);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void PurchaseItem(string id)
    {
        FindItem(id).OnPurchaseStart();
        // Needs OnInitialized to have stored the controller first.
        controller.InitiatePurchase(id);
    }

    // Called when item is registered in the store.
    public void RegisterItem(string id, ProductType type)
    {
        builder.AddProduct(id, type);
    }

    IShopItem FindItem(string id)
    {
        // Returns the first item whose itemID matches, or null when none does.
        return System.Array.Find(items, item => item.itemID == id);
    }


    // Use this for initialization
    void Start()
    {
        items = GetComponentsInChildren<ShopItem>();
        InitializePurchasing();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void
    OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Store failed to start: " + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        FindItem(product.definition.id).OnPurchaseFailed();
    }

    public PurchaseProcessingResult
    ProcessPurchase(PurchaseEventArgs e)
    {
        FindItem(e.purchasedProduct.definition.id).OnPurchaseSuccessfull();
        // Complete tells Unity IAP that the purchase is fully processed, so it is not delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }
}
