/*
 * Describes one catalog item: its id, name, description, icon, maximum level, event type and
 * catalog type, with per-level chance and coin lists. It has an initializer taking a catalog item
 * id, and price and chance lookups by level.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ICatalogItemDescriptor
{
    string ItemId { get; }
    string ItemName { get; }
    string Description { get; }

    int MaxLevel { get; }
    GameplayEventControl.eEventTypes EventType { get; }
    List<float> ChancesPerLevel { get; }
    List<int> CoinPerLevel { get; }
    CatalogItemModel.CatalogItemTypes CatalogType { get; }
    Sprite IconSprite { get; }

    void InitializeFromBackend(string catalogItemId);

    int GetItemPriceByLevel(int level);

    float GetItemChanceLevel(int level);
}
