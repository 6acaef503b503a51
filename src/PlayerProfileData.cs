/*
 * Holds one player's profile in memory: display name, coins and diamonds, level and XP, the
 * selected, owned and unlocked characters, unlocked maps, upgrade levels and powerup counts.
 * Purchases check HasEnoughCurrency, deduct through SpendMoney, which reports to BackendManager,
 * and then call BackendManager.Instance.SaveProfile; simple setters such as AddCoin or
 * ChangeDisplayName change memory only. State arrives from another instance through
 * OverridePlayerData or from backend data through the two Load methods, and leaves as the
 * dictionary built by GetProfileSaveData. A few device-local counters and popup flags live in
 * PlayerPrefs instead and are not part of that dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

[Serializable]
public class PlayerProfileData {
    public int saveVersion;
    public bool isInitialized;

    /// <summary>
    /// The collections are created before InitDefaultPlayerData runs, because it adds to
    /// ownedCharacters, unlockedCharacters and unlockedMaps. With playerLevel still 1, only level
    /// rewards at level 1 or lower are applied.
    /// </summary>
    public PlayerProfileData() {
        isInitialized = false;
        adsRemoved = false;
        tutorialFinished = false;
        appRated = false;
        audioMuted = false;
        saveVersion = 1;
        displayName = "Guest";
        coins = 150;
        diamonds = 1;
        playerLevel = 1;
        playerXp = 0;
        upgradeLevels = new Dictionary<string, int>();
        powerups = new Dictionary<string, int>();
        ownedCharacters = new List<string>();
        unlockedCharacters = new List<string>();
        unlockedMaps = new List<string>();
        InitDefaultPlayerData();
    }

    //player data
    public bool tutorialFinished { get; private set; }
    public bool adsRemoved { get; private set; }
    public bool appRated { get; private set; }
    public bool audioMuted { get; private set; }
    public string displayName { get; private set; }
    public long coins { get; private set; }
    public long diamonds { get; private set; }
    public int playerLevel { get; private set; }
    public int playerXp { get; private set; }
    /// <summary>
    /// Current selected character
    /// </summary>
    public string selectedCharacterId { get; private set; }
    public const string DEFAULT_CHARACTER_ID = "character_sphere";
    /// <summary>
    /// Maps item id to bought upgrade level. A missing id counts as level 0 once
    /// GetUpgradeItemLevel or UpgradeItemLevel adds it.
    /// </summary>
    public Dictionary<string, int> upgradeLevels { get; private set; }
    /// <summary>
    /// Maps item id to owned powerup amount. BuyPowerup raises it, capped by the item's MaxLevel,
    /// and UsePowerup lowers it.
    /// </summary>
    public Dictionary<string, int> powerups { get; private set; }
    public List<string> unlockedMaps { get; set; }
    /// <summary>
    /// This list contains characters unlocked by levelups
    /// </summary>
    public List<string> unlockedCharacters { get; set; }
    /// <summary>
    /// This list contains bought characters by player
    /// </summary>
    public List<string> ownedCharacters { get; set; }

    /// <summary>
    /// These PlayerPrefs-backed values are stored on the device rather than in the profile save
    /// data, and read as false or 0 when their key has never been written.
    /// </summary>
    public bool disableNoMorePopup {
        get { return PlayerPrefs.HasKey("disableNoMorePopup") ? PlayerPrefs.GetInt("disableNoMorePopup") == 1 : false; }
    }

    public bool disableShopPopup {
        get { return PlayerPrefs.HasKey("disableShopPopup") ? PlayerPrefs.GetInt("disableShopPopup") == 1 : false; }
    }

    public int loseCounter {
        get { return PlayerPrefs.HasKey("loseCounter") ? PlayerPrefs.GetInt("loseCounter") : 0; }
    }

    public int lastScore {
        get { return PlayerPrefs.HasKey("lastScore") ? PlayerPrefs.GetInt("lastScore") : 0; }
    }

    public bool showLevelUpPopupOnStart {
        get { return PlayerPrefs.HasKey("showLevelUpPopupOnStart") ? PlayerPrefs.GetInt("showLevelUpPopupOnStart") == 1 : false; }
    }

    /// <summary>
    /// Level rewards are applied without currency, so the default coins and diamonds stay as set.
    /// ownedCharacters.Add has no Contains check, so each extra call appends another copy of the
    /// default id.
    /// </summary>
    public void InitDefaultPlayerData() {
        CheckLevelUpUnlocks();

        ownedCharacters.Add(DEFAULT_CHARACTER_ID);
        selectedCharacterId = DEFAULT_CHARACTER_ID;

        isInitialized = true;
    }

    /// <summary>
    /// Lists are taken by reference, so both instances share them afterwards. upgradeLevels and
    /// powerups are not copied and keep this instance's values.
    /// </summary>
    public void OverridePlayerData(PlayerProfileData playerData) {
        isInitialized = playerData.isInitialized;
        saveVersion = playerData.saveVersion;
        displayName = playerData.displayName;
        coins = playerData.coins;
        diamonds = playerData.diamonds;
        playerLevel = playerData.playerLevel;
        playerXp = playerData.playerXp;
        selectedCharacterId = playerData.selectedCharacterId;
        adsRemoved = playerData.adsRemoved;
        tutorialFinished = playerData.tutorialFinished;
        appRated = playerData.appRated;
        audioMuted = playerData.audioMuted;
        ownedCharacters = playerData.ownedCharacters;
        unlockedCharacters = playerData.unlockedCharacters;
        unlockedMaps = playerData.unlockedMaps;
    }

    public void LoadPlayerBaseDataFromBackend(string displayName, long coins, long diamonds) {
        // A null or empty name falls back to Guest.
        this.displayName = string.IsNullOrEmpty(displayName) ? "Guest" : displayName;
        this.coins = coins;
        this.diamonds = diamonds;
    }

    public void LoadPlayerCustomDataFromBackend(IDictionary<string, object> profileCustomData) {
        // A missing PlayerData key yields null, and the whole block is skipped, leaving current
        // values untouched.
        var playerData = GetValue<GSData>(profileCustomData, "PlayerData");
        if (playerData != null) {
            isInitialized = playerData.GetData<bool>("isInitialized");
            adsRemoved = playerData.GetData<bool>("adsRemoved");
            tutorialFinished = playerData.GetData<bool>("tutorialFinished");
            appRated = playerData.GetData<bool>("appRated");
            audioMuted = playerData.GetData<bool>("audioMuted");
            playerLevel = playerData.GetData<int>("playerLevel");
            playerXp = playerData.GetData<int>("playerXp");
            saveVersion = playerData.GetData<int>("saveVersion");
            displayName = playerData.GetData<string>("displayName");
            coins = playerData.GetData<long>("coins");
            diamonds = playerData.GetData<long>("diamonds");
            selectedCharacterId = playerData.GetData<string>("selectedCharacterId");

            // Fresh dictionaries replace the old ones, so any id absent from the backend data is
            // dropped. Each value goes through ToString and int.Parse to become an int, whatever
            // numeric type it arrived as; text that is not an integer makes int.Parse throw.
            upgradeLevels = new Dictionary<string, int>();
            var tempUpgradeLevels = playerData.GetGSData("upgradeLevels");
            if (tempUpgradeLevels != null) {
                foreach (var key in tempUpgradeLevels.BaseData.Keys) {
                    upgradeLevels.Add(key, int.Parse(tempUpgradeLevels.BaseData[key].ToString()));
                }
            }

            powerups = new Dictionary<string, int>();
            var tempPowerups = playerData.GetGSData("powerups");
            if (tempPowerups != null) {
                foreach (var key in tempPowerups.BaseData.Keys) {
                    powerups.Add(key, int.Parse(tempPowerups.BaseData[key].ToString()));
                }
            }

            // Each list is replaced only when its key is present; otherwise the current list
            // stays.
            if (playerData.ContainsKey("unlockedMaps")) {
                unlockedMaps = playerData.GetStringList("unlockedMaps");
            }

            if (playerData.ContainsKey("unlockedCharacters")) {
                unlockedCharacters = playerData.GetStringList("unlockedCharacters");
            }

            if (playerData.ContainsKey("ownedCharacters")) {
                ownedCharacters = playerData.GetStringList("ownedCharacters");
            }
            
        }

    }

    //switch scene events
    public void DisableNoMorePopup() {
        // The flags and counters below write PlayerPrefs directly and do not go through
        // SaveProfile.
        PlayerPrefs.SetInt("disableNoMorePopup", 1);
    }
    public void DisableShopPopup() {
        PlayerPrefs.SetInt("disableShopPopup", 1);
    }
    public void SetLastScore(int score) {
        PlayerPrefs.SetInt("lastScore", score);
    }
    public void PlayerLoseMatch() {
        // The current count is read first, so with no key stored the first loss writes 1.
        PlayerPrefs.SetInt("loseCounter", loseCounter + 1);
    }
    public void ResetPlayerLoseCounter() {
        PlayerPrefs.SetInt("loseCounter", 0);
    }
    public void ResetShowLevelupPopup() {
        PlayerPrefs.SetInt("showLevelUpPopupOnStart", 0);
    }
    //player data events

    public void ChangeDisplayName(string displayName) {
        // ChangeDisplayName through AddCoin change memory only; none of them calls SaveProfile.
        this.displayName = displayName;
    }
    public void SetAppRated() {
        appRated = true;
    }
    public void SwitchAutioMute() {
        audioMuted = !audioMuted;
        // The new mute state is pushed to AudioManager right away.
        AudioManager.Instance.SetMute(audioMuted);
    }
    public void RemoveAds() {
        adsRemoved = true;
    }
    public void AddCoin(int amount) {
        // A negative amount lowers coins; there is no floor check here.
        coins += amount;
    }

    public void FinishTutorial() {
        tutorialFinished = true;
    }

    public void UnlockCharacter(string characterId) {
        // Duplicate ids are ignored.
        if (!unlockedCharacters.Contains(characterId))
            unlockedCharacters.Add(characterId);
    }

    /// <summary>
    /// playerXp is a running total compared against the next level's requiredXp, and at most one
    /// level is gained per call. Example: at level 1 with 0 XP, and levels 2 and 3 needing 100 and
    /// 300, AddXP(500) raises the player only to level 2; level 3 is reached on the next call. With
    /// no next-level config, XP still accumulates.
    /// </summary>
    public void AddXP(int amount) {
        playerXp += amount;
        var nextLevelConfig = LevelConfiguration.Instance.GetLevelConfig(playerLevel + 1);
        if (nextLevelConfig != null) {
            if (playerXp >= nextLevelConfig.requiredXp) {
                // levelup 
                playerLevel++;
                // With a reward config, its rewards, currency included, are applied and the
                // start-up level-up popup flag is set to 1; without one, the flag is cleared.
                var levelupReward = LevelConfiguration.Instance.GetRewardConfigByLevel(playerLevel);
                if (levelupReward == null) {
                    PlayerPrefs.SetInt("showLevelUpPopupOnStart", 0);
                } else {
                    CheckLevelUpUnlockData(levelupReward);
                    PlayerPrefs.SetInt("showLevelUpPopupOnStart", 1);
                }
            }
        }
    }

    /// <summary>
    /// Checks run in order: unlocked, not yet owned, known config, enough coins. The first failure
    /// returns false with no changes. On success coins are spent, the id is added to
    /// ownedCharacters and the profile is saved.
    /// </summary>
    public bool BuyCharacter(string characterId) {
        if (!unlockedCharacters.Contains(characterId)) {
            Debug.Log("Character is locked: " + characterId);
            return false;
        }

        if (ownedCharacters.Contains(characterId)) {
            return false;
        }

        var characterConfig = CharacterConfiguration.Instance.GetCharacterConfigById(characterId);
        if (characterConfig == null) {
            Debug.LogError("Invalid character id: " + characterId);
            return false;
        }

        if (HasEnoughCurrency(BackendManager.eCurrencyTypes.Coin, characterConfig.coinPrice, true)) {
            SpendMoney(BackendManager.eCurrencyTypes.Coin, characterConfig.coinPrice);
            ownedCharacters.Add(characterConfig.characterId);
            BackendManager.Instance.SaveProfile();
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// Returns false for a locked id, the current selection or an id without a character config;
    /// otherwise it selects the id and saves.
    /// </summary>
    public bool ChangeCharacter(string characterId) {
        if (!unlockedCharacters.Contains(characterId)) {
            Debug.Log("Character is locked: " + characterId);
            return false;
        }

        if (selectedCharacterId.Equals(characterId)) {
            return false;
        }

        var characterConfig = CharacterConfiguration.Instance.GetCharacterConfigById(characterId);
        if (characterConfig == null) {
            Debug.LogError("Invalid character id: " + characterId);
            return false;
        }

        selectedCharacterId = characterId;

        BackendManager.Instance.SaveProfile();
        return true;
    }

    /// <summary>
    /// Spends one of the player's powerups after checking that the id exists in the catalog, is of
    /// powerup type and has a count of at least 1. Saves on success.
    /// </summary>
    public bool UsePowerup(string itemId) {
        var itemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(itemId);
        if (itemDescriptor == null) {
            Debug.LogError("Invalid item id: " + itemId);
            return false;
        }

        if (itemDescriptor.CatalogType != CatalogItemModel.CatalogItemTypes.powerup) {
            Debug.LogError("Invalid item type: " + itemId);
            return false;
        }

        if (!powerups.ContainsKey(itemId) || powerups[itemId] < 1) {
            Debug.LogError("Not enough powerup: " + itemId);
            return false;
        }

        powerups[itemId]--;

        BackendManager.Instance.SaveProfile();
        return true;
    }
    /// <summary>
    /// return owned item level if negative value returned itemId is invalid 
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetPowerupCount(string itemId) {
        var itemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(itemId);
        if (itemDescriptor == null) {
            Debug.LogError("Invalid item id: " + itemId);
            return -1;
        }

        // A valid id seen for the first time gets a stored 0 entry, so even this lookup adds a key
        // that GetProfileSaveData will include.
        if (!powerups.ContainsKey(itemId)) {
            powerups.Add(itemId, 0);
        }

        return powerups[itemId];
    }
    public bool BuyPowerup(string itemId) {
        var itemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(itemId);
        if (itemDescriptor == null) {
            Debug.LogError("Invalid item id: " + itemId);
            return false;
        }

        if (itemDescriptor.CatalogType != CatalogItemModel.CatalogItemTypes.powerup) {
            Debug.LogError("Invalid item type: " + itemId);
            return false;
        }

        if (!powerups.ContainsKey(itemId)) {
            powerups.Add(itemId, 0);
        }

        // Rejects the purchase when the next count would pass MaxLevel. Example: count 3 with
        // MaxLevel 3 gives 3 < 4, so buying is refused.
        if (itemDescriptor.MaxLevel < powerups[itemId] + 1) {
            Debug.LogError("Item is already upgraded to max level: " + itemId);
            return false;
        }

        var nextPowerupLevel = powerups[itemId] + 1;
        // The price depends on the count being reached, so the first purchase costs
        // GetItemPriceByLevel(1).
        if (HasEnoughCurrency(BackendManager.eCurrencyTypes.Coin, itemDescriptor.GetItemPriceByLevel(nextPowerupLevel))) {
            SpendMoney(BackendManager.eCurrencyTypes.Coin, itemDescriptor.GetItemPriceByLevel(nextPowerupLevel));
            powerups[itemId]++;

            BackendManager.Instance.SaveProfile();
            return true;
        }

        return false;
    }

    /// <summary>
    /// return owned item level if negative value returned itemId is invalid 
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetUpgradeItemLevel(string itemId) {
        var itemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(itemId);
        if (itemDescriptor == null) {
            Debug.LogError("Invalid item id: " + itemId);
            return -1;
        }

        // As with powerups, the first lookup of a valid id stores level 0.
        if (!upgradeLevels.ContainsKey(itemId)) {
            upgradeLevels.Add(itemId, 0);
        }

        return upgradeLevels[itemId];
    }

    public bool UpgradeItemLevel(string itemId) {
        var itemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(itemId);
        if (itemDescriptor == null) {
            Debug.LogError("Invalid item id: " + itemId);
            return false;
        }

        if (itemDescriptor.CatalogType != CatalogItemModel.CatalogItemTypes.upgrade) {
            Debug.LogError("Invalid item type: " + itemId);
            return false;
        }

        if (!upgradeLevels.ContainsKey(itemId)) {
            upgradeLevels.Add(itemId, 0);
        }

        // Same cap as for powerups: an item at level 0 with MaxLevel 5 costs the level 1 price and
        // becomes level 1.
        if (itemDescriptor.MaxLevel < upgradeLevels[itemId] + 1) {
            Debug.LogError("Item is already upgraded to max level: " + itemId);
            return false;
        }

        var nextItemLevel = upgradeLevels[itemId] + 1;
        if (HasEnoughCurrency(BackendManager.eCurrencyTypes.Coin, itemDescriptor.GetItemPriceByLevel(nextItemLevel))) {
            SpendMoney(BackendManager.eCurrencyTypes.Coin, itemDescriptor.GetItemPriceByLevel(nextItemLevel));
            upgradeLevels[itemId]++;

            BackendManager.Instance.SaveProfile();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The callback, when given, receives whether the gems were spent. The profile is saved only on
    /// success.
    /// </summary>
    public void UseGem(int amount, bool showNotEnougpopup = false, Action<bool> callback = null) {
        if (HasEnoughCurrency(BackendManager.eCurrencyTypes.Gem, amount, showNotEnougpopup)) {
            SpendMoney(BackendManager.eCurrencyTypes.Gem, amount);
            BackendManager.Instance.SaveProfile();
            callback?.Invoke(true);
        } else {
            callback?.Invoke(false);
        }
    }

    /// <summary>
    /// Compares the long balance against an int price. A currency type other than Coin or Gem
    /// yields false.
    /// </summary>
    public bool HasEnoughCurrency(BackendManager.eCurrencyTypes type, int itemPrice, bool showPopup = true) {
        bool hasEnough = false;
        switch (type) {
            case BackendManager.eCurrencyTypes.Coin:
                hasEnough = coins >= itemPrice;
                break;
            case BackendManager.eCurrencyTypes.Gem:
                hasEnough = diamonds >= itemPrice;
                break;
        }

        return hasEnough;
    }
    /// <summary>
    /// Callers check HasEnoughCurrency first. This method deducts without a floor and then reports
    /// the type and amount to BackendManager.
    /// </summary>
    void SpendMoney(BackendManager.eCurrencyTypes type, int amount) {
        switch (type) {
            case BackendManager.eCurrencyTypes.Coin:
                coins -= amount;
                break;
            case BackendManager.eCurrencyTypes.Gem:
                diamonds -= amount;
                break;
        }
        BackendManager.Instance.FireSpendMoneyEvent(type, amount);
    }

    /// <summary>
    /// Applies unlocks from every level reward at or below playerLevel, with currency rewards
    /// skipped.
    /// </summary>
    void CheckLevelUpUnlocks() {
        var configs = LevelConfiguration.Instance.levlupConfig;
        foreach (var levelupConfig in configs) {
            if (playerLevel >= levelupConfig.level) {
                CheckLevelUpUnlockData(levelupConfig, true);
            }
        }
    }
    /// <summary>
    /// Currency rewards add to coins only for id coin and to diamonds only for id diamond; other
    /// ids, and Powerup rewards, change nothing. Characters and maps are added once, with
    /// duplicates skipped.
    /// </summary>
    void CheckLevelUpUnlockData(LevelConfiguration.LevelupRewardConfig levelupData, bool ignoreCurrencyReward = false) {
        foreach (var reward in levelupData.rewards) {
            switch (reward.levelupType) {
                case LevelConfiguration.LevelupRewardTypes.Currency:
                    if (!ignoreCurrencyReward) {
                        if (reward.unlockItemId.Equals("coin")) {
                            coins = coins + reward.amount;
                        } else if (reward.unlockItemId.Equals("diamond")) {
                            diamonds = diamonds + reward.amount;
                        }
                    }
                    break;
                case LevelConfiguration.LevelupRewardTypes.Character:
                    if (!unlockedCharacters.Contains(reward.unlockItemId))
                        unlockedCharacters.Add(reward.unlockItemId);
                    break;
                case LevelConfiguration.LevelupRewardTypes.Powerup:
                    break;
                case LevelConfiguration.LevelupRewardTypes.Map:
                    if (!unlockedMaps.Contains(reward.unlockItemId))
                        unlockedMaps.Add(reward.unlockItemId);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A missing key gives default(T), which is null for GSData. A present value goes through
    /// Convert.ChangeType, which throws InvalidCastException when it cannot convert.
    /// </summary>
    private T GetValue<T>(IDictionary<string, object> data, string valueName) {
        if (!data.ContainsKey(valueName))
            return default(T);
        return (T)Convert.ChangeType(data[valueName], typeof(T));
    }

    /// <summary>
    /// The keys match those LoadPlayerCustomDataFromBackend reads. The collections are put in by
    /// reference, not copied, and the PlayerPrefs-backed values are not included.
    /// </summary>
    public Dictionary<string, object> GetProfileSaveData() {
        return new Dictionary<string, object>() {
            { "isInitialized",isInitialized },
            { "saveVersion",saveVersion },
            { "adsRemoved",adsRemoved },
            { "tutorialFinished",tutorialFinished },
            { "appRated",appRated },
            { "audioMuted",audioMuted },
            { "displayName",displayName },
            { "playerLevel",playerLevel },
            { "playerXp",playerXp },
            { "coins",coins },
            { "diamonds",diamonds },
            { "upgradeLevels",upgradeLevels },
            { "powerups",powerups },
            { "unlockedMaps",unlockedMaps },
            { "unlockedCharacters",unlockedCharacters },
            { "ownedCharacters",ownedCharacters },
            { "selectedCharacterId",selectedCharacterId }
        };
    }

}
