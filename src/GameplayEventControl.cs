/*
 * Keeps the queue of upcoming gameplay events and decides their types. Initialize, or
 * InitializeTutorial, builds a chance table from the profile's upgrade levels plus
 * initialEventConfigs, subscribes to score changes and pre-fills eventQueueLength events without
 * special types. SetNextEvent tops the queue up, activates its head as currentEvent, generates one
 * more event as the preview sent through OnGameplayEventChanged, then removes the head.
 * GetNextEventType returns a grid config change once the score since the last change reaches the
 * grid config's limit. Otherwise it returns a random special event whose chance beats a roll, or
 * else a color change.
 */
using static ZalvovexUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameplayEventControl : Singleton<GameplayEventControl>
{
    [Serializable]
    public class CustomEventConfig
    {
        public GameplayEventControl.eEventTypes eventType;

        /// <summary>
        /// Read as a fraction: GetNextEventType scales it by 100 and compares it with a roll of 1
        /// to 99.
        /// </summary>
        public float eventChance;

        public CustomEventConfig(GameplayEventControl.eEventTypes eventType, float eventChance)
        {
            this.eventType = eventType;
            this.eventChance = eventChance;
        }
    }

    public enum eEventTypes
    {
        Invalid,
        ColorChange,
        GridConfigChange,
        ClearColor,
        Rainbow,
        CoinDrop
    }

    public delegate void OnGameplayEventChangedHandler(BaseGameplayEvent gameplayEvent);

    public delegate void OnGridConfigChangeHandler(BaseGameplayEvent gameplayEvent);

    /// <summary>
    /// Number of events kept queued ahead; the refill loops stop at this count.
    /// </summary>
    public int eventQueueLength = 3;

    /// <summary>
    /// Used only for the chance roll. The pick among qualifying types uses UnityEngine.Random.
    /// </summary>
    private System.Random rnd;

    /// <summary>
    /// Index 0 is the next event to activate, and GenerateEvent appends at the end.
    /// </summary>
    public List<BaseGameplayEvent> gameplayEvents = new List<BaseGameplayEvent>();

    /// <summary>
    /// Score gained since the last grid config change was chosen. GetNextEventType resets it to 0.
    /// </summary>
    public int lastCheckPlayerScore;

    public List<GameplayEventControl.CustomEventConfig> initialEventConfigs;

    public BaseGameplayEvent currentEvent
    {
        get;
        private set;
    }

    public List<GameplayEventControl.CustomEventConfig> customEventChances
    {
        get;
        private set;
    }

    public event OnGameplayEventChangedHandler OnGameplayEventChanged;

    public event OnGridConfigChangeHandler OnGridConfigChange;

    public void Initialize()
    {
        this.rnd = new System.Random();
        GameplayControl.Instance.OnScoreChangedEvent += this.OnScoreChangedHandler;
        this.InitCustomEventChances();
        for (int i = 0; i < this.eventQueueLength; i++)
        {
            // Without special events, only grid config changes and color changes (including their
            // clear-color form) can be produced here.
            this.GenerateEvent(false);
        }
    }

    public void InitializeTutorial()
    {
        this.rnd = new System.Random();
        TutorialControl.Instance.OnScoreChangedEvent += this.OnScoreChangedHandler;
        this.InitCustomEventChances();
        for (int i = 0; i < this.eventQueueLength; i++)
        {
            this.GenerateEvent(false);
        }
    }

    private void InitCustomEventChances()
    {
        this.customEventChances = new List<GameplayEventControl.CustomEventConfig>();
        if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null)
        {
            foreach (string itemId in BackendManager.Instance.playerProfile.upgradeLevels.Keys)
            {
                int level = BackendManager.Instance.playerProfile.upgradeLevels[itemId];
                ICatalogItemDescriptor catalogItemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(itemId);
                if (catalogItemDescriptor != null)
                {
                    // Upgrades whose event type is Invalid add no chance.
                    if (catalogItemDescriptor.EventType != GameplayEventControl.eEventTypes.Invalid)
                    {
                        float itemChanceLevel = catalogItemDescriptor.GetItemChanceLevel(level);
                        this.customEventChances.Add(new GameplayEventControl.CustomEventConfig(catalogItemDescriptor.EventType, itemChanceLevel));
                    }
                }
            }
        }
        // Initial chances add onto a matching upgrade entry, so an upgrade chance of 0.05 plus an
        // initial 0.1 gives 0.15. Types without an upgrade get their initial chance alone.
        foreach (GameplayEventControl.CustomEventConfig initialConfig in this.initialEventConfigs)
        {
            GameplayEventControl.CustomEventConfig customEventConfig = this.customEventChances.FirstOrDefault(m => m.eventType == initialConfig.eventType);
            if (customEventConfig != null)
            {
                customEventConfig.eventChance += initialConfig.eventChance;
            }
            else
            {
                this.customEventChances.Add(new GameplayEventControl.CustomEventConfig(initialConfig.eventType, initialConfig.eventChance));
            }
        }
        this.customEventChances = this.customEventChances.OrderBy(m => m.eventChance).ToList();
    }

    private void OnScoreChangedHandler(int amount)
    {
        // Accumulates each score increment from GameplayControl or TutorialControl.
        this.lastCheckPlayerScore += amount;
    }

    public BaseGameplayEvent GenerateEvent(bool useSpecitalEvents = true)
    {
        GameplayEventControl.eEventTypes nextEventType = this.GetNextEventType(useSpecitalEvents);
        BaseGameplayEvent baseGameplayEvent = null;
        switch (nextEventType)
        {
            case GameplayEventControl.eEventTypes.ColorChange:
                {
                    // Color changes draw from the selected grid config. A drawn config with tile
                    // type None becomes a clear-color event instead.
                    ColorConfigurations.ColorConfig randomConfig = GridControl.Instance.selectedGridConfig.GetRandomConfig();
                    if (randomConfig.tileType == BaseBlockControl.eTileTypes.None)
                    {
                        baseGameplayEvent = new ClearColorGameplayEvent(randomConfig);
                    }
                    else
                    {
                        baseGameplayEvent = new ColorGameplayEvent(randomConfig);
                    }
                    break;
                }
            case GameplayEventControl.eEventTypes.GridConfigChange:
                baseGameplayEvent = new GridConfigGameplayEvent();
                break;
            case GameplayEventControl.eEventTypes.ClearColor:
                {
                    ColorConfigurations.ColorConfig configByType = ColorConfigurations.Instance.GetConfigByType(BaseBlockControl.eTileTypes.None);
                    baseGameplayEvent = new ClearColorGameplayEvent(configByType);
                    break;
                }
            case GameplayEventControl.eEventTypes.Rainbow:
                baseGameplayEvent = new RainbowGameplayEvent();
                break;
            case GameplayEventControl.eEventTypes.CoinDrop:
                baseGameplayEvent = new CoinDropGameplayEvent();
                break;
        }
        // Reached only for a type with no case, such as Invalid, and nothing is queued then.
        if (baseGameplayEvent == null)
        {
            Debug.LogError("Invalid event generation " + nextEventType.ToString());
            return null;
        }
        this.gameplayEvents.Add(baseGameplayEvent);
        return baseGameplayEvent;
    }

    public void SetNextEventWithoutGenerating()
    {
        // Activates and removes the head without topping the queue up or raising events. The queue
        // must not be empty.
        this.currentEvent = this.gameplayEvents[0];
        this.currentEvent.ActivateEvent();
        this.gameplayEvents.RemoveAt(0);
    }

    public void SetNextEventWithoutGeneratingAndActivating()
    {
        // Discards the head first and activates the entry after it, so at least two events must be
        // queued.
        this.gameplayEvents.RemoveAt(0);
        this.currentEvent = this.gameplayEvents[0];
        this.currentEvent.ActivateEvent();
    }

    public void SetNextTutorialEvent()
    {
        // Same flow as SetNextEvent, except that every event here is generated without special
        // events.
        for (int i = this.gameplayEvents.Count; i < this.eventQueueLength; i++)
        {
            this.GenerateEvent(false);
        }
        this.currentEvent = this.gameplayEvents[0];
        this.currentEvent.ActivateEvent();
        BaseGameplayEvent baseGameplayEvent = this.GenerateEvent(false);
        if (baseGameplayEvent.eventType == GameplayEventControl.eEventTypes.GridConfigChange || baseGameplayEvent.eventType == GameplayEventControl.eEventTypes.CoinDrop)
        {
            if (baseGameplayEvent.eventType == GameplayEventControl.eEventTypes.GridConfigChange)
            {
                this.FireGridConfigChange(baseGameplayEvent);
            }
            baseGameplayEvent = this.GenerateEvent(false);
        }
        this.FireGameplayEventChanged(baseGameplayEvent);
        this.gameplayEvents.RemoveAt(0);
    }

    public void SetNextEvent()
    {
        // Refills up to eventQueueLength before activating, so a queue shortened by the other
        // methods is topped up here.
        for (int i = this.gameplayEvents.Count; i < this.eventQueueLength; i++)
        {
            this.GenerateEvent(true);
        }
        this.currentEvent = this.gameplayEvents[0];
        this.currentEvent.ActivateEvent();
        // Trace with eventQueueLength 3: from queue [A,B,C], A is activated, D is appended and
        // sent to listeners, and A is removed, leaving [B,C,D]. If D is a grid config change or
        // coin drop, it stays queued but listeners get a further event E, so the queue ends as
        // [B,C,D,E], one longer.
        BaseGameplayEvent baseGameplayEvent = this.GenerateEvent(true);
        if (baseGameplayEvent.eventType == GameplayEventControl.eEventTypes.GridConfigChange || baseGameplayEvent.eventType == GameplayEventControl.eEventTypes.CoinDrop)
        {
            if (baseGameplayEvent.eventType == GameplayEventControl.eEventTypes.GridConfigChange)
            {
                // Grid config changes are announced through their own event as soon as they are
                // queued.
                this.FireGridConfigChange(baseGameplayEvent);
            }
            baseGameplayEvent = this.GenerateEvent(false);
        }
        this.FireGameplayEventChanged(baseGameplayEvent);
        this.gameplayEvents.RemoveAt(0);
    }

    private void FireGameplayEventChanged(BaseGameplayEvent gameplayEvent)
    {
        if (this.OnGameplayEventChanged != null)
        {
            this.OnGameplayEventChanged(gameplayEvent);
        }
    }

    private void FireGridConfigChange(BaseGameplayEvent gameplayEvent)
    {
        if (this.OnGridConfigChange != null)
        {
            this.OnGridConfigChange(gameplayEvent);
        }
    }

    private GameplayEventControl.eEventTypes GetNextEventType(bool useSpecitalEvents = true)
    {
        // Checked before the roll and even without special events, but only when no grid config
        // change is already queued.
        if (this.lastCheckPlayerScore >= GridControl.Instance.selectedGridConfig.nextConfigLimit 
            && !this.gameplayEvents.Any(m => m is GridConfigGameplayEvent))
        {
            // Resetting here starts counting toward the next config limit from the moment the
            // change is queued.
            this.lastCheckPlayerScore = 0;

            return GameplayEventControl.eEventTypes.GridConfigChange;
        }
        if (useSpecitalEvents)
        {
            // The upper bound of Next is exclusive, so rolls run 1 to 99. A chance of 0.3 gives a
            // rate of 30, which qualifies on rolls 1 to 30.
            int rates = this.rnd.Next(1, 100);
            List<GameplayEventControl.CustomEventConfig> customConfigs = new List<CustomEventConfig>();
            foreach (GameplayEventControl.CustomEventConfig eventConfig in this.customEventChances)
            {
                float eventRate = eventConfig.eventChance * 100f;
                if (eventRate >= rates)
                {
                    // A type already waiting in the queue is not picked again, and coin drops are
                    // held back while a coin is on the grid.
                    bool isContains = this.gameplayEvents.Any(m => m.eventType == eventConfig.eventType);
                    if (!isContains)
                    {
                        if ((eventConfig.eventType == GameplayEventControl.eEventTypes.CoinDrop) && 
                            GameplayControl.Instance.spawnedCoinInstnce != null)
                        {
                            continue;
                        }

                        customConfigs.Add(eventConfig);
                        
                    }
                }
            }
            if (customConfigs.Count > 0)
            {
                // Every qualifying type has equal odds here, whatever its chance.
                return customConfigs[UnityEngine.Random.Range(0, customConfigs.Count)].eventType;
            }
        }
        // Fallback when nothing qualified or special events are off.
        return GameplayEventControl.eEventTypes.ColorChange;
    }

    private int GetCurrentConfigChangeLimit()
    {
        GridConfig selectedGridConfig = GridControl.Instance.selectedGridConfig;
        if (selectedGridConfig == null)
        {
            Debug.LogError("GameplayEventControl::GetCurrentConfigChangeLimit -> Grid config not selected!");
            return 0;
        }
        // The limit is grid cells times 100, so a 6 by 8 grid gives 4800. With no selected config,
        // an error is logged and the limit is 0.
        return GridControl.Instance.selectedGridConfig.rowCount * GridControl.Instance.selectedGridConfig.columnCount * 100;
    }
}
