/*
 * Upgrade tab that, on first selection, builds one shop item per power-up descriptor followed by
 * one per upgrade descriptor, using the power-up prefab for power-ups. Later selections replay a
 * staggered show animation, and deselection hides every item.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeShopContent : BaseShopContentElement {

    public UpgradeShopItem shopItemPrefab;    
    public UpgradeShopItem powerUpItemPrefab;
    public Transform contanier;

    private List<UpgradeShopItem> items = new List<UpgradeShopItem>();

    // Use this for initialization
    private void InitializeItems () {
        
        var descriptors = ZalvovexUtils.Singleton<CatalogItemConfiguration>.Instance.GetCatalogItemDescriptor(CatalogItemModel.CatalogItemTypes.powerup);
        descriptors.AddRange(ZalvovexUtils.Singleton<CatalogItemConfiguration>.Instance.GetCatalogItemDescriptor(CatalogItemModel.CatalogItemTypes.upgrade));

        // Indexes run across both groups, so with 2 power-ups the first upgrade gets index 2.
        for (int i = 0; i < descriptors.Count; i++) {
            ICatalogItemDescriptor c = descriptors[i];
            UpgradeShopItem it = Instantiate(c.CatalogType == CatalogItemModel.CatalogItemTypes.powerup ? powerUpItemPrefab : shopItemPrefab, contanier);
            it.transform.localScale = Vector3.one;
            it.Init(c, i);
            items.Add(it);
        }
    }

    private void ShowItems () {
        for (int i = 0; i < items.Count; i++) {
            UpgradeShopItem c = items[i];
            // Each item waits i times its own animationDelay, so the items appear one after
            // another.
            c.ShowItem(i * c.animationDelay);
        }
    }
    
    protected override  void OnItemSelected()
    {
        if (items.Count == 0) {
            InitializeItems();
        } else {
            ShowItems();
        }
    }

    protected override void OnItemDeselected()
    {
        foreach (UpgradeShopItem c in items) {
            c.HideItem();
        }
    }
}
