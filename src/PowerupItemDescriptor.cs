using System;
using System.Collections.Generic;
using UnityEngine;
using static ZalvovexUtils;
using GameSparks.Core;


/// <summary>
/// Serializable so the per-level lists and icon can be set in the inspector; InitializeFromBackend
/// later overwrites only id, name and chances.
/// </summary>
[Serializable]
public class PowerupItemDescriptor : ICatalogItemDescriptor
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

    //Currently duration for boost game effects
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
            // MaxLevel counts coin prices here, so a level with a price but no chance entry reads
            // as chance 0.
            return coinPerLevel != null? coinPerLevel.Count : 0;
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
        // Null data leaves every field as serialized, so inspector values stay in use when the
        // backend has no entry.
        GSData data = Singleton<BackendManager>.Instance.titleDataManager.GetPropertyValue<GSData>(catalogItemId);

        if (data != null)
        {
            itemId = data.GetData<string>(ITEM_ID_KEY);
            name = data.GetData<string>(ITEM_NAME_KEY);
            // Coin prices are never read from the backend; coinPerLevel keeps its serialized
            // value.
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
        // Levels are 1-based: level 1 reads index 0. Out of range returns int.MaxValue so no coin
        // balance can afford it, e.g. 3 prices and level 4 gives int.MaxValue. A null coinPerLevel
        // throws here.
        if (level - 1 < 0 || (level - 1) > (coinPerLevel.Count- 1))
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
        // Out-of-range levels, including 0, give a 0 chance rather than throwing; a null list
        // still throws.
        if (level - 1 < 0 || (level - 1) > (chancesPerLevel.Count - 1))
        {
            return 0.0f;
        }

        return chancesPerLevel[level - 1];
    }
}
