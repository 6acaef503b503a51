using GameSparks.Api.Responses;
using static ZalvovexUtils;
using System;
using UnityEngine;
using UnityEngine.Purchasing;


public class CatalogItemModel
{
    /// <summary>
    /// Track data descriptor class for further needs
    /// </summary>
    ICatalogItemDescriptor _catalogItemDescriptor;

    /// <summary>
    /// Public property to get descriptor class assigned to this catalog item (lazy initialization)
    /// </summary>
    public ICatalogItemDescriptor catalogItemDescriptor
    {
        get
        {
            if (_catalogItemDescriptor == null)
            {
                //Get descriptor based on item id (short code from backend)
                _catalogItemDescriptor = Singleton<CatalogItemConfiguration>.Instance.GetCatalogItemDescriptor(itemId);
            }

            return _catalogItemDescriptor;
        }
    }

    public CatalogItemModel(ListVirtualGoodsResponse._VirtualGood data)
    {
        itemId = data.ShortCode;
        itemName = data.Name;
        itemDescription = data.Description;
        itemTags = data.Tags;

        coinPrice = data.Currency1Cost.HasValue ? data.Currency1Cost.Value : 0;
        gemPrice = data.Currency2Cost.HasValue ? data.Currency2Cost.Value : 0;

        googlePlayProductId = data.GooglePlayProductId;
		iosAppStoreProductId = data.IosAppStoreProductId;

        ParseTags(itemTags);
    }
    public string itemId         { get; private set; }
    public string itemName       { get; private set; }
    public string itemDescription{ get; private set; }
    public string itemTags        { get; private set; }
    public CatalogItemTypes itemType { get; private set; }
    /// <summary>
    /// Google play product id, name was keeping for unknwon field "platform"
    /// </summary>
	public string googlePlayProductId{ get; private set; }
    public string iosAppStoreProductId{ get; private set; }
    public long coinPrice        { get; private set; }
    public long gemPrice         { get; private set; }
    /// <summary>
    /// Owned item count from server
    /// </summary>
    public uint ownedItemCount       { get; private set; }
    public bool isOwned              { get; private set; }


    public void SetOwned(uint count)
    {
        //If initialize set owned
        isOwned = true;
        ownedItemCount = count;
    }

    public string GetPlatformPriceWithCurrency()
    {
        if (Singleton<PurchaseManager>.Instance == null)
        {
            return "UNKNOWN";
        }

        Product product;
        product = Singleton<PurchaseManager>.Instance.GetProductById(GetItemPlatformId());

        if (product == null)
        {
            UnityEngine.Debug.LogError("Invalid product id: " + GetItemPlatformId());
            return "UNKNOWN";
        }

        return product.metadata.localizedPriceString;
    }

    public string GetItemPlatformId()
    {
        string platformId = "";
#if UNITY_ANDROID
        platformId = googlePlayProductId;
#else
        platformId = googlePlayProductId;
#endif
        return platformId;

    }

    #region Private method
    private void ParseTags(string tags)
    {
        if (string.IsNullOrEmpty(tags))
        {
            Debug.LogError("Invalid catalog item tag!");
            itemType = CatalogItemTypes.unknow;
            return;
        }

        if (tags.ToLower().Contains(CatalogItemTypes.upgrade.ToString()))
        {
            itemType = CatalogItemTypes.upgrade;
        }
        else if (tags.ToLower().Contains(CatalogItemTypes.platform.ToString()))
        {
            itemType = CatalogItemTypes.platform;
        }
        else if (tags.ToLower().Contains(CatalogItemTypes.coinpack.ToString()))
        {
            itemType = CatalogItemTypes.coinpack;
        }
        else if (tags.ToLower().Contains(CatalogItemTypes.powerup.ToString()))
        {
            itemType = CatalogItemTypes.powerup;
        }
        else if (tags.ToLower().Contains(CatalogItemTypes.removead.ToString()))
        {
            itemType = CatalogItemTypes.removead;
        }

    }

    public enum CatalogItemTypes
    {
        unknow,
        upgrade, //Gem, Power up, coin (magnet)
        powerup, // Pack of shield, double coins, piggy bank
        platform, //AI Car and normal car to play
        coinpack, //Coin packs
        removead, //Remove ads for user
    }
    #endregion

}
