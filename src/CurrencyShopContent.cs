/*
 * Currency tab that builds catalog purchase items on first selection: a remove-ads entry while ads
 * are still on, then coin packs, then platform items. Later selections replay a staggered show
 * animation, and deselection hides every item. A successful remove-ads purchase updates and saves
 * the profile, and the tab can only be selected while the backend reports a login.
 */
using System.Collections.Generic;
using UnityEngine;
using Stores.Requests;

public class CurrencyShopContent : BaseShopContentElement {

    public CurrencyShopItem shopItemPrefab;
    public Transform contanier;
    private List<CurrencyShopItem> items = new List<CurrencyShopItem>();
    
    // Use this for initialization
    private void InitializeItems () {
        List<CatalogItemModel> currencies = ZalvovexUtils.Singleton<BackendManager>.Instance.catalogManager.GetItemsByType(CatalogItemModel.CatalogItemTypes.coinpack);
        List<CatalogItemModel> platforms = ZalvovexUtils.Singleton<BackendManager>.Instance.catalogManager.GetItemsByType(CatalogItemModel.CatalogItemTypes.platform);
        if (!ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.adsRemoved) {
            List<CatalogItemModel> removeAds = ZalvovexUtils.Singleton<BackendManager>.Instance.catalogManager.GetItemsByType(CatalogItemModel.CatalogItemTypes.removead);
            FillItems(removeAds);
        }
        FillItems(currencies);
        FillItems(platforms);
    }

    private void FillItems (List<CatalogItemModel> itemModels) {
        // Walks each list backwards, so within a group items are added in reverse catalog order
        // while each still gets its original index i.
        for (int i = itemModels.Count - 1; i >= 0; i--) {
            CatalogItemModel model = itemModels[i];
            CurrencyShopItem it = Instantiate(shopItemPrefab, contanier);
            it.transform.localScale = Vector3.one;
            it.Init(model, i, true, OnPurchaseSuccess, null);
            items.Add(it);
        }
    }

    private void ShowItems () {
        for (int i = 0; i < items.Count; i++) {
            CurrencyShopItem c = items[i];
            // Staggered start: with animationDelay 0.1, the third item (i = 2) waits 0.2.
            c.ShowItem(i * c.animationDelay);
        }
    }

    private void OnPurchaseSuccess (CatalogItemModel item) {
        if (item.itemType == CatalogItemModel.CatalogItemTypes.removead) {
            ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.RemoveAds();
            ZalvovexUtils.Singleton<BackendManager>.Instance.SaveProfile();
        }
    }
    protected override  void OnItemSelected()
    {
        // The first selection only builds the items; ShowItems runs on the selections after that.
        if (items.Count == 0) {
            InitializeItems();
        } else {
            ShowItems();
        }
    }

    protected override void OnItemDeselected()
    {
        foreach (CurrencyShopItem c in items) {
            c.HideItem();
        }
    }
    public override bool IsSelectable()
    {
        bool isSelectable = ZalvovexUtils.Singleton<BackendManager>.Instance != null && ZalvovexUtils.Singleton<BackendManager>.Instance.IsLoggedIn;
        
        if (!isSelectable)
        {
            // The empty OK callback keeps the OK button visible, while the null cancel callback
            // hides the cancel button.
            ZalvovexUtils.Singleton<MainMenuPopupControl>.Instance.ShowInfoPopup("Leaderboard", "This is a feature not available!\nPlease check your internet connection", "OK",string.Empty, () => { });
        }
        return isSelectable;
    }
}
