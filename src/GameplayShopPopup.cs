/*
 * Builds a shop list from the backend catalog's platform-type items and passes purchase results
 * back through callbacks. PreInitialize fetches the models, and FillItems spawns one prefab per
 * model under itemContainer, wiring each one to OnPurchaseSuccess and OnPurchaseFailed. Those
 * handlers read the callbacks stored by Initialize only when a purchase ends, so Initialize may
 * run before or after PreInitialize.
 */
using System;
using System.Collections.Generic;
using static ZalvovexUtils;
using UnityEngine;

public class GameplayShopPopup : MonoBehaviour
{
    private Action successCallback;
    private Action cancelCallback;

    public Transform itemContainer;
    public CurrencyShopItem shipItemPrefab;
    private List<CurrencyShopItem> items = new List<CurrencyShopItem>();

    public void PreInitialize()
    {
        // With no backend instance, no items are spawned and the container stays empty.
        if (Singleton<BackendManager>.Instance == null)
        {
            return;
        }

        var models = Singleton<BackendManager>.Instance.catalogManager.GetItemsByType(CatalogItemModel.CatalogItemTypes.platform);
        FillItems(models);
    }

    private void FillItems(List<CatalogItemModel> itemModels)
    {
        // Walks the models from last to first, so children are appended in reverse catalog order
        // while Init still gets each model's own index; with three models the first child receives
        // index 2.
        for (int i = itemModels.Count - 1; i >= 0; i--)
        {
            var item = itemModels[i];
            var currencyShopItem = Instantiate(shipItemPrefab, itemContainer);
            currencyShopItem.transform.localScale = Vector3.one * 0.8f;
            currencyShopItem.Init(item, i, false, OnPurchaseSuccess, OnPurchaseFailed);
            items.Add(currencyShopItem);
        }
    }

    public void Initialize(Action successCallback, Action cancelCallback)
    {
        this.successCallback = successCallback;
        this.cancelCallback = cancelCallback;
    }

    private void OnPurchaseSuccess(CatalogItemModel item)
    {
        if (successCallback != null)
        {
            successCallback();
        }
    }

    private void OnPurchaseFailed(CatalogItemModel item)
    {
        if (cancelCallback != null)
        {
            cancelCallback();
        }
    }

    public void OnCancelButtonClicked()
    {
        if (cancelCallback != null)
        {
            cancelCallback();
        }
    }
}
