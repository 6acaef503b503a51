/*
 * An online service that logs in with an authentication mode and optional callbacks, and has a
 * settable handler that receives a profile id.
 */
using UnityEngine;

public interface ILoginManager : IOnlineService
{
    OnLoginFinishedHandler OnLoginFinished { get; set; }

    void Login(BackendLoginManager.AuthenticationMode authenticationMode, System.Action<string> success = null, System.Action<string> failure = null);
}

public delegate void OnLoginFinishedHandler(string profileId);
