/*
 * An online service that reads typed values and property sets by key, with an existence check for
 * each.
 */
using UnityEngine;

public interface ITitleDataManager : IOnlineService
{
    T GetPropertyValue<T>(string key);

    BackendTitleDataManager.PropertySet GetPropertySet(string key);

    bool HasPropertyKey(string key);

    bool HasPropertySetKey(string key);
}
