/*
 * A purchasable entry set in the inspector. When the Shop registers it, the item keeps the Shop,
 * adds its ID as consumable or non-consumable, and later sends Purchase through it.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopItem : MonoBehaviour, IShopItem
{
    public bool consumable;
    public string itemID;
    public float price;
    Shop shop;

    public void Purchase()
    {
        shop.PurchaseItem(itemID);
    }

    void IShopItem.OnPurchaseFailed()
    {
    }

    void IShopItem.OnPurchaseStart()
    {
    }

    void IShopItem.OnPurchaseSuccessfull()
    {
    }

    public void OnRegister(Shop shop)
    {
        this.shop = shop;

        shop.RegisterItem(itemID, consumable ? ProductType.Consumable : ProductType.NonConsumable);
    }
}
