// Stand-in for the GameSparks Unity SDK's request and response types (GameSparks.Api.*), only those the game uses.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{ }

namespace GameSparks.Api.Types
{ }

namespace GameSparks.Api.Requests
{
    /// <summary>
    /// Only the display name can be set here; the SDK's DeviceAuthenticationRequest also has
    /// setters such as SetDeviceId and SetDeviceOS.
    /// </summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, Responses.AuthenticationResponse>
    {
        public DeviceAuthenticationRequest SetDisplayName(string displayName) => Set("displayName", displayName);
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, Responses.AuthenticationResponse>
    {
        public GooglePlayConnectRequest SetRedirectUri(string redirectUri) => Set("redirectUri", redirectUri);
        public GooglePlayConnectRequest SetCode(string code) => Set("code", code);
        public GooglePlayConnectRequest SetDisplayName(string displayName) => Set("displayName", displayName);
        public GooglePlayConnectRequest SetGooglePlusScope(bool googlePlusScope) => Set("googlePlusScope", googlePlusScope);
        public GooglePlayConnectRequest SetProfileScope(bool profileScope) => Set("profileScope", profileScope);
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, Responses.AccountDetailsResponse>
    { }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, Responses.LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey) => Set("eventKey", eventKey);
        public LogEventRequest SetEventAttribute(string attribute, object value) => Set(attribute, value);
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, Responses.ListVirtualGoodsResponse>
    { }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, Responses.BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) => Set("shortCode", shortCode);
        public BuyVirtualGoodsRequest SetQuantity(int quantity) => Set("quantity", quantity);
        public BuyVirtualGoodsRequest SetCurrencyType(int currencyType) => Set("currencyType", currencyType);
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, Responses.BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest SetSignature(string signature) => Set("signature", signature);
        public GooglePlayBuyGoodsRequest SetSignedData(string signedData) => Set("signedData", signedData);
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, Responses.LeaderboardDataResponse>
    {
        public LeaderboardDataRequest SetEntryCount(int entryCount) => Set("entryCount", entryCount);
        public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode) => Set("leaderboardShortCode", leaderboardShortCode);
        public LeaderboardDataRequest SetOffset(int offset) => Set("offset", offset);
    }
}

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data)
        { }

        public string UserId => BaseData.GetString("userId");
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data)
        { }

        public string DisplayName => BaseData.GetString("displayName");
        public long? Currency1 => BaseData.GetLong("currency1");
        public long? Currency2 => BaseData.GetLong("currency2");
        public GSData VirtualGoods => BaseData.GetGSData("virtualGoods");
    }

    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data)
        { }
    }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        public ListVirtualGoodsResponse(GSData data) : base(data)
        { }

        public IEnumerable<_VirtualGood> VirtualGoods => BaseData.GetList("virtualGoods").Select(d => new _VirtualGood(d));

        public class _VirtualGood : GSData
        {
            public _VirtualGood(GSData data) : base(data.BaseData)
            { }

            public string ShortCode => GetString("shortCode");
            public string Name => GetString("name");
            public string Description => GetString("description");
            public string Tags => GetString("tags");
            public long? Currency1Cost => GetLong("currency1Cost");
            public long? Currency2Cost => GetLong("currency2Cost");
            public string GooglePlayProductId => GetString("googlePlayProductId");
            public string IosAppStoreProductId => GetString("iosAppStoreProductId");
        }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public BuyVirtualGoodResponse(GSData data) : base(data)
        { }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public LeaderboardDataResponse(GSData data) : base(data)
        { }

        public IEnumerable<_LeaderboardData> Data => BaseData.GetList("data").Select(d => new _LeaderboardData(d));

        public class _LeaderboardData : GSData
        {
            public _LeaderboardData(GSData data) : base(data.BaseData)
            { }

            public string City => GetString("city");
            public string Country => GetString("country");
            public long? Rank => GetLong("rank");
            public string UserId => GetString("userId");
            public string When => GetString("when");
            public GSData ExternalIds => GetGSData("externalIds");
        }
    }
}
