/*
 * Base contract for online services: fetch and error flags, a fetch-success delegate, Init, and
 * FetchOnlineData.
 */
using UnityEngine;

public delegate void OnFetchSuccessEvent();

public interface IOnlineService
{
    bool IsFetching { get; }
    bool IsInError { get; }

    OnFetchSuccessEvent FetchSuccessEvent { get; set; }

    void Init();

    void FetchOnlineData();
}
