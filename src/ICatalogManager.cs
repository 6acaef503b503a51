/*
 * An online service that lists catalog items (all of them, owned ones, or those of one type) and
 * looks them up by item id or product id. It has two purchase calls with optional success and
 * failure callbacks: one takes a currency type, the other platform purchase data and a signature.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ICatalogManager : IOnlineService
{
    List<CatalogItemModel> GetItems();

    List<CatalogItemModel> GetOwnedItems();

    List<CatalogItemModel> GetItemsByType(CatalogItemModel.CatalogItemTypes type);

    CatalogItemModel GetItemsById(string itemId);

    CatalogItemModel GetItemsByProductId(string productId);

    void BuyItem(string itemId, int currencyType, System.Action successCallback = null, System.Action<string> failedCallback = null);

    void BuyPlatformItem(string platformId, string purchaseData, string signiture, System.Action successCallback = null, System.Action<string> failedCallback = null);
}
