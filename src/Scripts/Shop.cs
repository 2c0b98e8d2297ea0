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


    void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < items.Length; i++)
        {
            items[i].OnRegister(this);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void PurchaseItem(string id)
    {
    }

    // Called when item is registered in the store.
    public void RegisterItem(string id, ProductType type)
    {
    }


    // Use this for initialization
    void Start()
    {
        items = GetComponentsInChildren<ShopItem>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void
    OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    public PurchaseProcessingResult
    ProcessPurchase(PurchaseEventArgs e)
    {
        return PurchaseProcessingResult.Complete;
    }
}
