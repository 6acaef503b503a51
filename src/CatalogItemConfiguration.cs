/*
 * Holds the upgrade and power-up descriptor lists as a singleton and looks descriptors up by item
 * id, by catalog type or by gameplay event type. Each lookup scans upgrades before power-ups, so
 * for an id present in both lists the upgrade entry is returned.
 */
using System.Collections.Generic;


public class CatalogItemConfiguration : ZalvovexUtils.Singleton<CatalogItemConfiguration>
{
	public List<UpgradeCatalogItemDescriptor>	upgradeItemConfigs;
    public List<PowerupItemDescriptor>          powerupConfigs;

    /// <summary>
    /// A linear scan of both lists that returns the first descriptor whose id matches, or null when
    /// neither list has it.
    /// </summary>
    public ICatalogItemDescriptor GetCatalogItemDescriptor(string itemId)
    {
        foreach (var item in upgradeItemConfigs)
        {
            if (item.itemId.Equals(itemId))
            {
                return item;
            }
        }

        foreach (var item in powerupConfigs)
        {
            if (item.itemId.Equals(itemId))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the catalog item descriptor.
    /// </summary>
    /// <returns>The catalog item descriptor.</returns>
    public List<ICatalogItemDescriptor> GetCatalogItemDescriptor(CatalogItemModel.CatalogItemTypes catalogType)
    {
        // Results keep list order, with matching upgrades first and then power-ups. An empty list,
        // not null, is returned when nothing matches.
        List<ICatalogItemDescriptor> result = new List<ICatalogItemDescriptor>();

        foreach (var item in upgradeItemConfigs)
        {
            if (item.CatalogType.Equals(catalogType))
            {
                result.Add(item);
            }
        }

        foreach (var item in powerupConfigs)
        {
            if (item.CatalogType.Equals(catalogType))
            {
                result.Add(item);
            }
        }

        return result;
    }

    /// <summary>
    /// Only upgrade descriptors are searched. The first one with the event type is returned, or
    /// null if none has it.
    /// </summary>
    public UpgradeCatalogItemDescriptor GetUpgradeCatalogItemDescriptorByEventType(GameplayEventControl.eEventTypes eventType)
    {
        foreach (var item in upgradeItemConfigs)
        {
            if (item.eventType.Equals(eventType))
            {
                return item;
            }
        }

        return null;
    }
}
