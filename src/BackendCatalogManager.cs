/*
 * Keeps the catalog of virtual goods and marks which ones the player owns. The list response
 * rebuilds catalogItems, starts IAP setup and applies stored ownership, while ownership counts
 * arrive separately in any AccountDetailsResponse that the request manager broadcasts.
 * SetOwnedItems runs after either response, so items are marked whichever one arrives first.
 * Purchases are sent as backend requests and reported through optional callbacks.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Types;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BackendCatalogManager : AbstractBackendManager, ICatalogManager
{
    /// <summary>
    /// Owned count for each item short code, from the latest account details.
    /// </summary>
    private Dictionary<string, uint> ownedItemIds = new Dictionary<string, uint>();
    private List<CatalogItemModel> catalogItems = new List<CatalogItemModel>();

    #region Get catalog
    private void OnListVirtualGoods(ListVirtualGoodsResponse response)
    {
        // Earlier models and their owned state are replaced, and SetOwnedItems below reapplies
        // ownership from ownedItemIds.
        catalogItems.Clear();
        foreach(var item in response.VirtualGoods)
        {
            catalogItems.Add(new CatalogItemModel(item));
        }

        //After all catalog items are fetched, initialize IAP
        ZalvovexUtils.Singleton<BackendManager>.Instance.InitializeIAP();

        SetOwnedItems();

        IsFetching = false;
    }

    #endregion Get catalog

    #region Purchase product

    private void OnItemPurchaseFinished(BuyVirtualGoodResponse response, Action successCallback = null)
    {
        Debug.Log("OnItemPurchaseFinished: SUCCESS " + response.BaseData.JSON);
        if (successCallback != null)
        {
            successCallback();
        }
            
    }

    private void OnItemPurchaseFailed(BuyVirtualGoodResponse response, Action<string> failedCallback = null)
    {
        Debug.LogError("OnItemPurchaseFailed: " + response.Errors.JSON);
        if (failedCallback != null)
        {
            failedCallback(response.Errors.JSON);
        }
    }
    #endregion Purchase product


    public override void Init()
    {
        FetchOnlineData();
    }

    public override void FetchOnlineData()
    {
        IsFetching = true;
        // WaitForInitializationFinished polls IsFetching, so the failure lambda must reset it just
        // as OnListVirtualGoods does on success.
        BackendRequestManager.SendRequest(new ListVirtualGoodsRequest(), OnListVirtualGoods, response => IsFetching = false);
    }

    public List<CatalogItemModel> GetItems()
    {
        return catalogItems;
    }

    public List<CatalogItemModel> GetOwnedItems()
    {
        return catalogItems.Where(m => m.isOwned).ToList();
    }

    public List<CatalogItemModel> GetItemsByType(CatalogItemModel.CatalogItemTypes type)
    {
        return catalogItems.Where(m => m.itemType == type).ToList();
    }

    public CatalogItemModel GetItemsById(string itemId)
    {
        // Returns null when no item matches.
        return catalogItems.FirstOrDefault(m => m.itemId.Equals(itemId));
    }

    public CatalogItemModel GetItemsByProductId(string productId)
    {
        // Items without a Google Play id are skipped, so a null or empty productId matches
        // nothing.
        return catalogItems.FirstOrDefault(m => !string.IsNullOrEmpty(m.googlePlayProductId) && m.googlePlayProductId.Equals(productId));
    }

    public override void OnGSRequestSuccess<T>(T response)
    {
        // Every successful response of any type arrives here, and only account details update
        // ownership.
        if(response is AccountDetailsResponse)
        {
            StoreOwnedItemIds(response as AccountDetailsResponse);
            SetOwnedItems();
        }
    }


    public void BuyItem(string itemId, int currencyType, Action successCallback = null, Action<string> failedCallback = null)
    {
        // Buys one unit; BackendManager.BuyProduct passes 2 as currencyType for gems.
        var request = new BuyVirtualGoodsRequest()
            .SetShortCode(itemId)
            .SetQuantity(1)
            .SetCurrencyType(currencyType);

        BackendRequestManager.SendRequest(request, (response) =>
        {
            OnItemPurchaseFinished(response, successCallback);
        }, (response) =>
        {
            OnItemPurchaseFailed(response, failedCallback);
        });
    }

    public void BuyPlatformItem(string platformId, string purchaseData, string signiture, Action successCallback = null, Action<string> failedCallback = null)
    {
        var request = new GooglePlayBuyGoodsRequest()
            .SetSignature(signiture)
            .SetSignedData(purchaseData);

        BackendRequestManager.SendRequest(request, (response) =>
        {
            OnItemPurchaseFinished(response, successCallback);
        }, (response) =>
        {
            OnItemPurchaseFailed(response, failedCallback);
        });
    }

    #region - Helper Methods -
    private void SetOwnedItems()
    {
        foreach (var item in catalogItems)
        {
            // Items with no recorded count keep whatever owned state their model already has.
            if (ownedItemIds.ContainsKey(item.itemId))
            {
                item.SetOwned(ownedItemIds[item.itemId]);
            }
        }
    }

    private void StoreOwnedItemIds(AccountDetailsResponse response)
    {
        ownedItemIds.Clear();
        var owned_items = response.VirtualGoods;
        foreach (var key in owned_items.BaseData.Keys)
        {
            // Convert.ToUInt32 throws on negative or non-numeric values and gives 0 for null; Add
            // meets no duplicate key because the dictionary was just cleared.
            ownedItemIds.Add(key, Convert.ToUInt32(owned_items.BaseData[key]));
        }
    }
    #endregion
}
