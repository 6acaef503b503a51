/*
 * Downloads title data with a log event and keeps it as a list of named property sets, each
 * copying one nested GSData block into a dictionary. Lookups search that list either by set id or
 * by a property key across all sets. For a property key, the first set holding it wins, and its
 * value is converted to the requested type. IsFetching stays true from the request until the
 * response is parsed or the request fails.
 */
using System;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;
using System.Collections.Generic;

public class BackendTitleDataManager : AbstractBackendManager, ITitleDataManager
{
    public class PropertySet
    {
        public string                       titleDataId;
        public Dictionary<string, object>   titleDataValues;

        public PropertySet(string titleDataId, GSData titleDataValues)
        {
            this.titleDataId = titleDataId;
            this.titleDataValues = new Dictionary<string, object>(titleDataValues.BaseData);
        }
    }

    List<PropertySet> titleData = new List<PropertySet>();

    public BackendTitleDataManager()
    { }

    private void OnFetchOnlineData(LogEventResponse response)
    {
        // A missing TitleData block returns early with nothing stored.
        GSData titleData = response.ScriptData.GetData<GSData>(Constants.TITLE_DATA_KEY);

        if (titleData == null)
        {
            IsFetching = false;
            return;
        }

        foreach (var item in titleData.BaseData.Keys)
        {
            // Sets are appended to what is already stored, and the list is not cleared here. Since
            // lookups return the first match, values from the earliest fetch take precedence over
            // later ones.
            this.titleData.Add(new PropertySet(item, titleData.BaseData[item] as GSData));
        }

        IsFetching = false;
    }

    public override void Init()
    {
        FetchOnlineData();
    }

    public override void FetchOnlineData()
    {
        IsFetching = true;

        var request = new LogEventRequest()
						.SetEventKey(Constants.GET_ALL_TITLE_DATA_EVENT_KEY);
        
		BackendRequestManager.SendRequest<LogEventRequest, LogEventResponse>(request, OnFetchOnlineData, response => IsFetching = false);
    }

    public PropertySet GetPropertySet(string key)
    {
        return titleData.FirstOrDefault(m => m.titleDataId.Equals(key));
    }

    public T GetPropertyValue<T>(string key)
    {
        return GetValue<T>(key);
    }

    public bool HasPropertyKey(string key)
    {
         return titleData.Any(m => m.titleDataValues.ContainsKey(key));   
    }

    public bool HasPropertySetKey(string key)
    {
        return titleData.Any(m => m.titleDataId.Equals(key));
    }

    private T GetValue<T>(string key)
    {
        if (HasPropertyKey(key))
        {
            // HasPropertyKey has already confirmed a match, so this search repeats the same scan
            // to fetch the set itself.
            var propSet = titleData.FirstOrDefault(m => m.titleDataValues.ContainsKey(key));

            if (propSet != null)
            {
                // Convert.ChangeType turns, for example, a stored long 5 read as int into 5. A
                // value that cannot convert throws; a key found in no set falls through to
                // default(T).
                return (T) Convert.ChangeType(propSet.titleDataValues[key], typeof(T));
            }
        }

        return default(T);
    }
}
