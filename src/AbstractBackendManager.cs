/*
 * Base for backend services: each instance registers with BackendRequestManager when constructed,
 * so every successful typed response reaches its OnGSRequestSuccess, and subclasses call
 * SendSuccessNotification to raise FetchSuccessEvent.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Types;
using GameSparks.Core;

public abstract class AbstractBackendManager : IOnlineService
{
    public AbstractBackendManager()
    {
        IsFetching = false;
        IsInError = false;
        // Runs before any subclass constructor body; the service stays registered until it is
        // unregistered or the list is cleared.
        BackendRequestManager.RegisterService(this);
    }

    public virtual bool IsFetching { get; protected set; }
    public bool IsInError { get; protected set; }

    public OnFetchSuccessEvent FetchSuccessEvent { get; set; }

    public virtual void Init()
    { }

    public virtual void FetchOnlineData()
    { }

    public virtual void OnGSRequestSuccess<T>(T response) where T : GSTypedResponse
    { }

    protected void SendSuccessNotification()
    {
        if (FetchSuccessEvent != null)
        {
            FetchSuccessEvent();
        }
    }
}
