/*
 * String keys shared across the game: the last login type key, the event keys and attribute key
 * for profile updates, the event key for fetching title data, and the title data key.
 */
using UnityEngine;

public static class Constants
{
    public const string LAST_LOGIN_TYPE = "LAST_LOGIN_TYPE";

    #region Event Keys
    public const string UPDATE_PLAYER_PRIVATE_DATA_EVENT_KEY = "PROFILE_UPDATE";
    public const string UPDATE_PLAYER_PRIVATE_DATA_EVENT_ATTR_KEY = "updateData";

    public const string GET_ALL_TITLE_DATA_EVENT_KEY = "GET_ALL_TITLE_DATA";
    #endregion

    #region Title Data Keys
    public const string TITLE_DATA_KEY = "TitleData";
    #endregion
}
