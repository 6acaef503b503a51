/*
 * An online service exposing the player profile; it saves key-value data with optional callbacks
 * and stores a PlayerProfileData.
 */
using System.Collections.Generic;
using UnityEngine;


public interface IProfileManager : IOnlineService
{
    PlayerProfileData playerProfile { get; }

    void SaveProfile(Dictionary<string, object> profileData, System.Action success = null, System.Action<string> failure = null);

    void StoreProfile(PlayerProfileData playerProfile);
}
