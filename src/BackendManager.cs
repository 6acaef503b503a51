using System;
using System.Collections;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Types;
using UnityEngine;
using UnityEngine.Purchasing;

public class BackendManager : ZalvovexUtils.Singleton<BackendManager>
{
    private const string AndroidRatingURI = "http://play.google.com/store/apps/details?id={0}";
    private const string iOSRatingURI = "itms://itunes.apple.com/us/app/apple-store/{0}?mt=8";

    public string iOSAppID = string.Empty;

    public string AndroidAppID = string.Empty;
    public string AndroidPublicKey;

    [Serializable]
    public class GameVersionWrapper
    {
        public int major;
        public int minor;
    }

    public GameVersionWrapper gameVersionWrapper;

    public Version gameVersion { get; private set; }
    public bool IsLoggedIn { get { return !string.IsNullOrEmpty(UserID); } }
    public string UserID { get; private set; }

    public PlayerProfileData playerProfile { get { return profileManager == null ? null : profileManager.playerProfile; } }

    public ILoginManager loginManager { get; private set; }
    public IProfileManager profileManager { get; private set; }
    public ITitleDataManager titleDataManager { get; private set; }
    public ICatalogManager catalogManager { get; private set; }
    public ILeaderboardManager leaderboardManager { get; private set; }

    public enum eCurrencyTypes
    {
        Coin,
        Gem
    }

    private enum eLoginTypes
    {
        None,
        Device,
        Facebook,
        Platform
    }

    private eLoginTypes lastLoginType;

    public delegate void OnSpendMoneyHandler(eCurrencyTypes currencyType, int amount);
    public event OnSpendMoneyHandler OnSpendMoney;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        gameVersion = new Version(gameVersionWrapper.major, gameVersionWrapper.minor);
        UserID = string.Empty;

        //Last login type
        lastLoginType = (eLoginTypes)(PlayerPrefs.HasKey(Constants.LAST_LOGIN_TYPE) ? PlayerPrefs.GetInt(Constants.LAST_LOGIN_TYPE) : 0);

        //Create Managers
        loginManager = new BackendLoginManager();
        profileManager = new BackendProfileManager();
        titleDataManager = new BackendTitleDataManager();
        catalogManager = new BackendCatalogManager();
        leaderboardManager = new LeaderbaordManager();

        //Init Login
        loginManager.Init();
    }

    public void InitializeBackendManager(Action callback)
    {
        //Init backend services
        profileManager.Init();
        titleDataManager.Init();
        catalogManager.Init();
        leaderboardManager.Init();

        //Watch for all services to load, then send the callback
        StartCoroutine(WaitForInitializationFinished(callback));
    }

    public void InitializeIAP()
    {
        //register all purchase callbacks from backend
        PurchaseManager.Instance.PurchaseFailed -= OnPurchaseFailedHandler;
        PurchaseManager.Instance.PurchaseFinished -= OnPurchaseFinishedHandler;
        PurchaseManager.Instance.PurchaseFailed += OnPurchaseFailedHandler;
        PurchaseManager.Instance.PurchaseFinished += OnPurchaseFinishedHandler;

        //combine all IAP items to the IAP manager
        var iapItems = catalogManager.GetItemsByType(CatalogItemModel.CatalogItemTypes.platform);
        iapItems.AddRange(catalogManager.GetItemsByType(CatalogItemModel.CatalogItemTypes.removead));
        PurchaseManager.Instance.InitializePurchasing(iapItems);
    }

    private IEnumerator WaitForInitializationFinished(Action callback)
    {
        //These services need to be completed before the game is initialized
        while (profileManager.IsFetching || titleDataManager.IsFetching || catalogManager.IsFetching)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    #region IAP callbacks

    private void OnPurchaseFinishedHandler(PurchaseEventArgs result)
    {
        var recipt = string.Empty;
        var purchaseData = string.Empty;
        PurchaseManager.Instance.ValidateRecipt(result.purchasedProduct.receipt, out recipt, out purchaseData);

        if (string.IsNullOrEmpty(recipt) || string.IsNullOrEmpty(purchaseData))
        {
            Debug.LogError("Invalid purchase: " + result.purchasedProduct.definition.id);
            return;
        }

        catalogManager.BuyPlatformItem(result.purchasedProduct.definition.id, recipt, purchaseData);
    }

    private void OnPurchaseFailedHandler(string productId, PurchaseFailureReason failureReason)
    {
    }

    #endregion IAP callbacks

    #region Public methods
    private void LoginSuccessHandler(string userId, Action<string> callback)
    {
        UserID = userId;

        PlayerPrefs.SetInt(Constants.LAST_LOGIN_TYPE, (int)lastLoginType);

        InitializeBackendManager(() =>
        {
            // Without a profile from the backend the game plays from the local save, as after a
            // failed login.
            if (playerProfile == null)
            {
                LoginFailedHandler("Account details failed", callback);
                return;
            }

            var profile = SaveManager.LoadProfile(playerProfile.saveVersion);

            if (profile == null)
            {
                Debug.Log("SAVE - Save player data");
                SaveManager.SaveProfile(playerProfile, false);
            }
            else
            {
                Debug.Log("SAVE - Override with local save data");
                profileManager.StoreProfile(profile);
            }

            if (!profileManager.playerProfile.isInitialized)
            {
                profileManager.playerProfile.InitDefaultPlayerData();
                SaveProfile();
            }

            CatalogItemConfiguration.Instance.upgradeItemConfigs.ForEach(m => m.InitializeFromBackend(m.itemId));
            CatalogItemConfiguration.Instance.powerupConfigs.ForEach(m => m.InitializeFromBackend(m.itemId));

            ZalvovexUtils.Singleton<AudioManager>.Instance.SetMute(playerProfile.audioMuted);

            if (callback != null)
            {
                callback(userId);
            }
        });
    }

    private void LoginFailedHandler(string errorMessage, Action<string> callback)
    {
        Debug.LogError("Login failed: " + errorMessage);
        UserID = null;

        //If login failed, try to load save from
        var profile = SaveManager.LoadProfile(-1);//default save version
        profileManager.StoreProfile(profile == null ? new PlayerProfileData() : profile);

        if (!profileManager.playerProfile.isInitialized)
        {
            profileManager.playerProfile.InitDefaultPlayerData();
        }

        //save a copy when login failed. When user log in successfully and the server side save is not exist.
        //Use local save to override.
        SaveProfile();

        if (callback != null)
        {
            callback(errorMessage);
        }
    }

    /// <summary>
    /// Logins with last known login type
    /// </summary>
    public void Login(Action<string> success = null, Action<string> failure = null)
    {
        switch (lastLoginType)
        {
            case eLoginTypes.None:
                LoginWithDeviceId(success, failure);
                lastLoginType = eLoginTypes.Device;
                break;
            case eLoginTypes.Device:
                LoginWithDeviceId(success, failure);
                break;
            case eLoginTypes.Facebook:
                LoginWithDeviceId(success, failure);
                break;
            case eLoginTypes.Platform:
                LoginWithPlatform(success, failure);
                break;
        }
    }

    public void LoginWithPlatform(Action<string> success = null, Action<string> failure = null)
    {
        lastLoginType = eLoginTypes.Platform;
        loginManager.Login(BackendLoginManager.AuthenticationMode.Platform, userId => { LoginSuccessHandler(userId, success); },
            errorMessage => { LoginFailedHandler(errorMessage, failure); });
    }

    public void LoginWithDeviceId(Action<string> success = null, Action<string> failure = null)
    {
        lastLoginType = eLoginTypes.Device;
        loginManager.Login(BackendLoginManager.AuthenticationMode.Device, userId => { LoginSuccessHandler(userId, success); },
            errorMessage => { LoginFailedHandler(errorMessage, failure); });
    }

    public void LoginWithFacebook(Action<string> success = null, Action<string> failure = null)
    {
        lastLoginType = eLoginTypes.Facebook;
        loginManager.Login(BackendLoginManager.AuthenticationMode.Facebook, userId => { LoginSuccessHandler(userId, success); },
            errorMessage => { LoginFailedHandler(errorMessage, failure); });
    }

    public void SaveProfile()
    {
        Debug.Log("SaveProfile...");
        SaveManager.SaveProfile(playerProfile, true);
        profileManager.SaveProfile(playerProfile.GetProfileSaveData());
    }

    public void BuyProduct(CatalogItemModel product, Action success = null, Action<string> failed = null)
    {
        if (product == null)
            return;

        if (product.itemType == CatalogItemModel.CatalogItemTypes.platform ||
            product.itemType == CatalogItemModel.CatalogItemTypes.removead)
        {
            PurchaseManager.Instance.BuyProduct(product.itemId);
        }
        else if(product.itemType == CatalogItemModel.CatalogItemTypes.coinpack)
        {
            catalogManager.BuyItem(product.itemId, 2, success, failed);//2 -> Gems
        }
    }

    public void RateApp()
    {
#if UNITY_ANDROID
        Application.OpenURL(String.Format(AndroidRatingURI, AndroidAppID));
#elif UNITY_IOS
        Application.OpenURL(String.Format(iOSRatingURI, iOSAppID));
#endif
    }

    public void FireSpendMoneyEvent(eCurrencyTypes currencyType, int amount)
    {
        if (OnSpendMoney != null)
            OnSpendMoney(currencyType, amount);
    }

    #endregion Public methods

}
