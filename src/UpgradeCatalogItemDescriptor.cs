using System;
using System.Collections.Generic;
using UnityEngine;
using static ZalvovexUtils;
using GameSparks.Core;


/// <summary>
/// Serializable so inspector values act as defaults; backend data replaces only id, name and
/// chances.
/// </summary>
[Serializable]
public class UpgradeCatalogItemDescriptor : ICatalogItemDescriptor
{
    private const string ITEM_ID_KEY = "itemId";
    private const string ITEM_NAME_KEY = "name";

    private const string ITEM_ChancesPerLevel = "chancesPerLevel";

    //Used for initialize purpose display id on store tag field
    public string itemId;

    //Event type purpose define what state to activate this event
    public GameplayEventControl.eEventTypes eventType;

    public string name;
    public string description;

    public List<float> chancesPerLevel;
    public List<int> coinPerLevel;

    public Sprite icon;

    //Track catalog type for future items need
    public CatalogItemModel.CatalogItemTypes catalogType = CatalogItemModel.CatalogItemTypes.upgrade;


    #region Interface properties implementation
    public GameplayEventControl.eEventTypes EventType { get { return eventType; } }

    public CatalogItemModel.CatalogItemTypes CatalogType { get { return catalogType; } }

    public string ItemId { get { return itemId; } }
    public string ItemName { get { return name; } }
    public string Description { get { return description; } }
    public int MaxLevel
    {
        get
        {
            // MaxLevel counts chance entries here, so with fewer coin prices the top levels price
            // at int.MaxValue.
            return chancesPerLevel != null? chancesPerLevel.Count : 0;
        }
    }
    public List<float> ChancesPerLevel
    {
        get
        {
            return chancesPerLevel;
        }
    }

    public List<int> CoinPerLevel
    {
        get
        {
            return coinPerLevel;
        }
    }

    public Sprite IconSprite
    {
        get
        {
            return icon;
        }
    }
    #endregion


    /// <summary>
    /// Read data from server and self initialize
    /// </summary>
    public void InitializeFromBackend(string catalogItemId)
    {
        // When the backend returns no data, all fields keep their serialized values.
        GSData data = Singleton<BackendManager>.Instance.titleDataManager.GetPropertyValue<GSData>(catalogItemId);

        if (data != null)
        {
            itemId = data.GetData<string>(ITEM_ID_KEY);
            name = data.GetData<string>(ITEM_NAME_KEY);
            // A backend chance list can change MaxLevel, since it is counted from this list.
            chancesPerLevel = data.GetFloatList(ITEM_ChancesPerLevel);
        }
    }
    /// <summary>
    /// Return price (amount of coin) to purchase this item with the level (doesn't have promotion)
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetItemPriceByLevel(int level)
    {
        // Level is 1-based; anything outside 1..Count returns int.MaxValue as an unaffordable
        // price. Null coinPerLevel throws.
        if (level - 1 < 0 || (level - 1) > (coinPerLevel.Count - 1))
        {
            return int.MaxValue;
        }

        return coinPerLevel[level - 1];
    }
    /// <summary>
    /// Return current percentage effect on this aboost/upgrade item
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public float GetItemChanceLevel(int level)
    {
        // Outside 1..Count the chance is 0, e.g. level 0 or level 6 with five entries.
        if (level - 1 < 0 || (level - 1) > (chancesPerLevel.Count - 1))
        {
            return 0.0f;
        }

        return chancesPerLevel[level - 1];
    }
}
