/*
 * Runs one gameplay session as a singleton. Start creates a GameStateManager, spawns the chosen
 * character, sets up the grid, event queue and canvas, and starts a countdown whose end calls
 * StartGame to enter NORMAL. AddScore raises OnScoreChangedEvent, which GameplayEventControl uses
 * to time grid config changes. EndGame moves to ENDING, turns score into coins and XP, saves them
 * and offers a buy-back. A successful buy-back rebuilds the grid and counts down back into NORMAL.
 * Pausing, resuming and the no-more-moves popup switch between NORMAL and PAUSED, which is what
 * sets Time.timeScale.
 */
using static ZalvovexUtils;
using System;
using System.Collections;
using UnityEngine;

public class GameplayControl : Singleton<GameplayControl>
{
    public delegate void OnScoreChangedEventHandler(int amount);

    public bool debugMode;

    public CoinControl coinPrefab;

    public Transform characterContainer;

    public GameObject backupCahracterObject;

    /// <summary>
    /// True in every state except NORMAL, so PREPARE, the countdown and ENDING also count as
    /// paused. It is false before Start has created the state manager.
    /// </summary>
    public bool isPaused
    {
        get
        {
            return this.gameStateManager != null && this.gameStateManager.gameplayState != GameStateManager.GameplayStates.NORMAL;
        }
    }

    public GameStateManager gameStateManager
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the one coin currently on the grid. While it is set, GameplayEventControl will not
    /// pick another CoinDrop event.
    /// </summary>
    public CoinControl spawnedCoinInstnce
    {
        get;
        private set;
    }

    public int score
    {
        get;
        private set;
    }

    public int collectedCoins
    {
        get;
        private set;
    }

    public int collectedXP
    {
        get;
        private set;
    }

    public int coinSum
    {
        get;
        private set;
    }

    public bool isNoMorMovesPopupShown
    {
        get;
        private set;
    }

    public event OnScoreChangedEventHandler OnScoreChangedEvent;

    private void Start()
    {
        Application.targetFrameRate = 60;
        this.InitializeSystem();
    }

    private void InitializeSystem()
    {
        this.score = 0;
        // The constructor already enters PREPARE, so the next line finds the same state and
        // changes nothing. Time stays frozen until the countdown hands over to StartGame.
        this.gameStateManager = new GameStateManager();
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.PREPARE);
        this.Initialize();
        this.InitializeAD();
    }

    private void Initialize()
    {
        // With no backend or no loaded profile, the default character is spawned instead of the
        // selected one.
        if (BackendManager.Instance == null || BackendManager.Instance.playerProfile == null)
        {
            this.InitCharacter(PlayerProfileData.DEFAULT_CHARACTER_ID);
        }
        else
        {
            this.InitCharacter(BackendManager.Instance.playerProfile.selectedCharacterId);
        }
        // Event generation reads GridControl.Instance.selectedGridConfig, so the grid is set up
        // before GameplayEventControl.Initialize fills the queue.
        GridControl.Instance.InitializeGrid(null);
        GameplayEventControl.Instance.Initialize();
        GameplayCanvasControl.Instance.InitEventContainer();
        // StartGame runs only when the countdown ends, and that is when the first event is
        // activated and time starts.
        GameplayCanvasControl.Instance.StartCountDown(this.StartGame);

        // The queue was filled without special events, so its head may already be a color change.
        // In that case the character is tinted to that color before play starts.
        if (GameplayEventControl.Instance.gameplayEvents.Count > 0)
        {
            if (GameplayEventControl.Instance.gameplayEvents[0].eventType == GameplayEventControl.eEventTypes.ColorChange)
            {
                ColorGameplayEvent colorEvent = GameplayEventControl.Instance.gameplayEvents[0] as ColorGameplayEvent;
                CharacterControl.Instance.ColorizeCharacter(colorEvent.colorConfig.color, true);
            }
        }
    }

    private void InitializeAD()
    {
        AdMobManager.Instance.ClearCallbacks();
        // The interstitial is requested from 4 losses on, one below the 5 at which
        // CheckGameplayAdAvailable shows it. Players without a profile or with ads removed never
        // request one.
        if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null && !BackendManager.Instance.playerProfile.adsRemoved && BackendManager.Instance.playerProfile.loseCounter >= 4)
        {
            AdMobManager.Instance.RequestInterstitial(null);
        }
    }

    private void InitCharacter(string characterId)
    {
        // Without a character configuration, a backup scene object is shown and nothing is spawned
        // or given to the camera.
        if (CharacterConfiguration.Instance == null)
        {
            backupCahracterObject.SetActive(true);
            return;
        }
        CharacterConfiguration.CharacterConfig characterConfigById = CharacterConfiguration.Instance.GetCharacterConfigById(characterId);
        if (characterConfigById == null)
        {
            this.InitCharacter(PlayerProfileData.DEFAULT_CHARACTER_ID);
            return;
        }
        GameObject character = Instantiate(characterConfigById.characterPrefab, this.characterContainer);
        character.transform.localPosition = Vector3.zero;
        FollowCamera.Instance.cameraTarget = character.transform;
    }

    public void StartGame()
    {
        GameplayEventControl.Instance.SetNextEvent();
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.NORMAL);
    }

    public void EndGame()
    {
        // ENDING is set before anything else. A second call, during the end sequence or a
        // buy-back, returns here, so stats are saved once per ending.
        if (this.gameStateManager.gameplayState == GameStateManager.GameplayStates.ENDING)
        {
            return;
        }
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.ENDING);
        this.SavePlayerStats();
        AudioManager.Instance.StopAmbient();
        AudioManager.Instance.PlaySound("lose");
        FollowCamera.Instance.StopShake();
        GridControl.Instance.ClearAll();
        this.ShowBuyBackPanel();
    }

    public void ShowNoMoreMoves()
    {
        this.isNoMorMovesPopupShown = true;
        this.ChangeGameplayPauseState(true);
        // The first callback continues play by unpausing, and the second ends the game. Both store
        // the popup's opt-out toggle on the profile when it is on.
        GameplayCanvasControl.Instance.ShowNoMoreMovesPopup(delegate
        {
            this.ChangeGameplayPauseState(false);
            if (GameplayCanvasControl.Instance.noMoreToggle.isOn)
            {
                BackendManager.Instance.playerProfile.DisableNoMorePopup();
            }
        }, delegate
        {
            if (GameplayCanvasControl.Instance.noMoreToggle.isOn)
            {
                BackendManager.Instance.playerProfile.DisableNoMorePopup();
            }
            this.EndGame();
        });
    }

    private void ShowBuyBackPanel()
    {
        // With a profile, the buy-back costs one gem through UseBuyBack. Without a backend or
        // profile, it is granted at once.
        GameplayCanvasControl.Instance.ShowBuyBackPanel(delegate
        {
            if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null)
            {
                this.UseBuyBack();
            }
            else
            {
                this.OnBuyBackSuccess();
            }
        });
    }

    private void UseBuyBack()
    {
        // If the gem cannot be spent, the currency popup either retries this method or, when
        // dismissed, hides itself and shows the buy-back panel again.
        BackendManager.Instance.playerProfile.UseGem(1, false, delegate (bool result)
        {
            if (result)
            {
                this.OnBuyBackSuccess();
            }
            else
            {
                GameplayCanvasControl.Instance.ShowCurrencyPopup(delegate
                {
                    this.UseBuyBack();

                }, delegate
                {
                    GameplayCanvasControl.Instance.HideCurrencyPopup(delegate
                   {
                       this.ShowBuyBackPanel();
                   });
                });
            }
        });
    }

    public void OnBuyBackSuccess()
    {
        // Repeats the interstitial request check, since the loss just saved may have raised
        // loseCounter to the threshold.
        this.InitializeAD();
        AudioManager.Instance.PlayAmbient(SceneManager.Scenes.Gameplay);
        CharacterControl.Instance.ResetCharacter();
        // The state stays ENDING until the countdown after the grid rebuild finishes, so EndGame
        // calls in between are ignored and time stays frozen.
        GridControl.Instance.ReinitializeGrid(delegate
        {
            GameplayCanvasControl.Instance.StartCountDown(delegate
            {
                this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.NORMAL);
            });
        });
    }

    public void PauseGame()
    {
        GameplayCanvasControl.Instance.ShowPausePopup(this.ResumeGame, this.RestartGame, this.QuitGame);
        this.ChangeGameplayPauseState(true);
    }

    public void ResumeGame()
    {
        this.ChangeGameplayPauseState(false);
    }

    public void RestartGame()
    {
        // Unpausing first restores a time scale of 1 before the scene reload.
        this.ChangeGameplayPauseState(false);
        SceneManager.Instance.LoadScene(SceneManager.Scenes.Gameplay, null, true, true);
    }

    public void QuitGame()
    {
        // Restores time directly rather than through the state manager, so the recorded state is
        // left as it was.
        Time.timeScale = 1f;
        SceneManager.Instance.LoadScene(SceneManager.Scenes.MenuCore, null, true, true);
    }

    public void AddScore(int amount)
    {
        this.score += amount;
        GameplayCanvasControl.Instance.RefreshScore(this.score);
        this.FireOnScoreChangedEvent(amount);
    }

    public void ExceCurrentEvent()
    {
        if (GameplayEventControl.Instance.currentEvent == null)
        {
            Debug.LogError("Invalid current event!");
            return;
        }
        GameplayEventControl.Instance.currentEvent.ExecuteEvent(CharacterControl.Instance.GetBlock(CharacterControl.Instance.transform.position));
        this.SetNextGameplayEvent();
    }

    public void SetNextGameplayEvent()
    {
        GameplayEventControl.Instance.SetNextEvent();
    }

    /// <summary>
    /// The callback is invoked in every branch: after the ad, after an ad error, or at once when no
    /// ad is due. Only a successful show resets the lose counter.
    /// </summary>
    public void CheckGameplayAdAvailable(Action callback)
    {
        if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null && !BackendManager.Instance.playerProfile.adsRemoved && BackendManager.Instance.playerProfile.loseCounter >= 5)
        {
            AdMobManager.Instance.ShowInterstitialAd(delegate
            {
                BackendManager.Instance.playerProfile.ResetPlayerLoseCounter();
                if (callback != null)
                {
                    callback();
                }
            }, delegate (string error)
            {
                Debug.LogError("AD load error: " + error);
                if (callback != null)
                {
                    callback();
                }
            });
            return;
        }
        if (callback != null)
        {
            callback();
        }
    }

    public void DropCoin()
    {
        // Places a coin on a random block, then skips the head of the event queue and activates
        // the entry after it.
        Vector3 randomBlockPosition = GridControl.Instance.GetRandomBlockPosition();
        this.spawnedCoinInstnce = Instantiate(this.coinPrefab, GridControl.Instance.container);
        this.spawnedCoinInstnce.transform.localPosition = randomBlockPosition;
        GameplayEventControl.Instance.SetNextEventWithoutGeneratingAndActivating();
    }

    public void RemoveCoin(bool isCollected = true)
    {
        if (this.spawnedCoinInstnce != null)
        {
            Destroy(this.spawnedCoinInstnce.gameObject);
            this.spawnedCoinInstnce = null;
        }
        // With isCollected false, the coin is removed without reward. With true, 5 is added even
        // when no coin instance was present.
        if (isCollected)
        {
            this.collectedCoins += 5;
        }
    }

    public void SelectNextGridConfig()
    {
        // During ENDING the grid is not switched, and only the queue advances after the delay.
        if (this.gameStateManager.gameplayState == GameStateManager.GameplayStates.ENDING)
        {
            this.StartCoroutine(this.StartDelayedSelectNextEvent());
        }
        else
        {
            this.StartCoroutine(this.StartSelectNextGridConfig());
        }
    }

    private IEnumerator StartDelayedSelectNextEvent()
    {
        // Realtime waits are needed because PAUSED, PREPARE and ENDING set Time.timeScale to 0,
        // where a scaled wait would not finish.
        yield return new WaitForSecondsRealtime(0.5f);
        GameplayEventControl.Instance.SetNextEventWithoutGenerating();
    }
    private IEnumerator StartSelectNextGridConfig()
    {
        GridControl.Instance.SelectNextGridConfig();
        BackgroundFader.Instance.Fade(GridControl.Instance.selectedGridConfig.backgroundSprite);
        CharacterControl.Instance.ChangeCharacterMass(GridControl.Instance.selectedGridConfig.characterMass);
        yield return new WaitForSecondsRealtime(0.5f);
        GameplayEventControl.Instance.SetNextEventWithoutGenerating();
    }

    private void SavePlayerStats()
    {
        this.CalculateCoins();
        this.CalculateXP();
        if (BackendManager.Instance != null)
        {
            if (BackendManager.Instance.playerProfile != null)
            {
                BackendManager.Instance.playerProfile.SetLastScore(this.score);
            }
            // A loss is counted only for players who still have ads, since that counter drives the
            // interstitial thresholds.
            if (BackendManager.Instance.playerProfile != null && !BackendManager.Instance.playerProfile.adsRemoved)
            {
                BackendManager.Instance.playerProfile.PlayerLoseMatch();
            }
            if (BackendManager.Instance.playerProfile != null)
            {
                BackendManager.Instance.playerProfile.AddCoin(this.coinSum);
            }
            if (BackendManager.Instance.playerProfile != null)
            {
                BackendManager.Instance.playerProfile.AddXP(this.collectedXP);
            }
            if (BackendManager.Instance.IsLoggedIn)
            {
                BackendManager.Instance.leaderboardManager.SendScore(this.score, null, null);
            }
            BackendManager.Instance.SaveProfile();
        }
    }

    private void CalculateCoins()
    {
        // Uses integer division. A score of 100 gives 12, plus 10 from two collected coins, for a
        // coinSum of 22.
        this.coinSum = this.score / 8 + this.collectedCoins;
    }

    private void CalculateXP()
    {
        // Truncates: a score of 99 yields 9 XP and 100 yields 10.
        this.collectedXP = this.score / 10;
    }

    private void ChangeGameplayPauseState(bool isPaused)
    {
        this.gameStateManager.ChangeGameplayState((!isPaused) ? GameStateManager.GameplayStates.NORMAL : GameStateManager.GameplayStates.PAUSED);
    }

    private void FireOnScoreChangedEvent(int amount)
    {
        if (this.OnScoreChangedEvent != null)
        {
            this.OnScoreChangedEvent(amount);
        }
    }
}
