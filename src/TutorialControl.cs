/*
 * Runs the tutorial scene as a singleton. Start sets 60 fps, creates a GameStateManager in
 * PREPARE, builds the grid, tutorial events and canvas, and enters the EventSystem step after 2
 * seconds. Steps follow the eTutorialSteps order through NextTutorial, and each step shows its
 * canvas panel and sets the gameplay state. NextTutorial at Finish calls QuitGame, which marks the
 * tutorial finished when a profile exists and loads Gameplay. During Move, landing on a different
 * block advances the step and no score is added.
 */
using System.Collections;
using UnityEngine;

public class TutorialControl : ZalvovexUtils.Singleton<TutorialControl>
{
    /// <summary>
    /// True for every state except NORMAL, including PREPARE and ENDING. It is false before the
    /// state manager exists.
    /// </summary>
    public bool isPaused
    {
        get
        {
            return this.gameStateManager != null && this.gameStateManager.gameplayState != GameStateManager.GameplayStates.NORMAL;
        }
    }

    public GameStateManager gameStateManager { get; private set; }

    /// <summary>
    /// Holds Initialize, the first enum value, until StartGame's delayed call runs.
    /// </summary>
    private eTutorialSteps currentTutorialState;

    public CoinControl coinPrefab;

    public CoinControl spawnedCoinInstnce { get; private set; }

    public int score { get; private set; }

    public int collectedCoins { get; private set; }

    public int collectedXP { get; private set; }

    public int coinSum { get; private set; }

    public delegate void OnScoreChangedEventHandler(int amount);
    public event OnScoreChangedEventHandler OnScoreChangedEvent;

    public bool debugMode;

    public Transform characterContainer;
    public GameObject backupCahracterObject;
    private BaseBlockControl lastJumpedBlock;

    private void Start()
    {
        Application.targetFrameRate = 60;

        this.InitializeSystem();
    }

    private void InitializeSystem()
    {
        this.score = 0;

        this.gameStateManager = new GameStateManager();
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.PREPARE);

        this.Initialize();
    }

    private void Initialize()
    {
        ZalvovexUtils.Singleton<GridControl>.Instance.InitializeGrid(null);
        ZalvovexUtils.Singleton<GameplayEventControl>.Instance.InitializeTutorial();
        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.InitEventContainer();

        this.StartGame();

        // The character is colored with the config for the None tile type.
        var characterColor = ZalvovexUtils.Singleton<ColorConfigurations>.Instance.GetConfigByType((BaseBlockControl.eTileTypes.None));
        ZalvovexUtils.Singleton<CharacterControl>.Instance.ColorizeCharacter(characterColor.color, true);
    }

    #region GameState Functions

    public void StartGame()
    {
        this.DelayedCall(2, () =>
        {
            this.ChangeTutorialState(eTutorialSteps.EventSystem);
        }, true);
    }

    public void EndGame()
    {
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.ENDING);
    }

    public void PauseGame()
    {
        ZalvovexUtils.Singleton<GameplayCanvasControl>.Instance.ShowPausePopup(this.ResumeGame, this.RestartGame, this.QuitGame);
        this.ChangeGameplayPauseState(true);
    }

    public void ResumeGame()
    {
        this.ChangeGameplayPauseState(false);
    }

    public void RestartGame()
    {
        this.ChangeGameplayPauseState(false);

        ZalvovexUtils.Singleton<SceneManager>.Instance.LoadScene(SceneManager.Scenes.Tutorial, null, true, true);
    }

    public void QuitGame()
    {
        // The profile is updated only when both the backend and a profile exist; the Gameplay
        // scene loads either way.
        if (ZalvovexUtils.Singleton<BackendManager>.Instance != null && ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile != null)
        {
            ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.FinishTutorial();
            ZalvovexUtils.Singleton<BackendManager>.Instance.SaveProfile();
        }

        this.ChangeGameplayPauseState(false);

        ZalvovexUtils.Singleton<SceneManager>.Instance.LoadScene(SceneManager.Scenes.Gameplay, null, true, true);
    }

    #endregion

    public void AddScore(int amount)
    {
        // Points earned during the Move step are dropped entirely, with no canvas refresh and no
        // event.
        if (this.currentTutorialState == eTutorialSteps.Move)
        {
            return;
        }

        this.score += amount;

        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.RefreshScore(this.score);

        this.FireOnScoreChangedEvent(amount);
    }

    public void ExceCurrentEvent()
    {
        if (ZalvovexUtils.Singleton<GameplayEventControl>.Instance.currentEvent == null)
        {
            Debug.LogError("Invalid current event!");
            return;
        }

        // The block is the one under the character's current position.
        var currentBlock = ZalvovexUtils.Singleton<CharacterControl>.Instance.GetBlock(ZalvovexUtils.Singleton<CharacterControl>.Instance.transform.position);

        // The first event only records a block, since lastJumpedBlock starts null. After that, any
        // landing on a different block ends the Move step.
        if (currentTutorialState == eTutorialSteps.Move && this.lastJumpedBlock != null && this.lastJumpedBlock != currentBlock)
        {
            NextTutorial();
        }

        this.lastJumpedBlock = currentBlock;

        // The event executes after any step change above, and the next tutorial event is queued
        // afterwards.
        ZalvovexUtils.Singleton<GameplayEventControl>.Instance.currentEvent.ExecuteEvent(currentBlock);

        this.SetNextGameplayEvent();
    }

    public void SetNextGameplayEvent()
    {
        ZalvovexUtils.Singleton<GameplayEventControl>.Instance.SetNextTutorialEvent();
    }

    public void SelectNextGridConfig()
    {
        this.StartCoroutine(this.StartSelectNextGridConfig());
    }

    private IEnumerator StartSelectNextGridConfig()
    {
        ZalvovexUtils.Singleton<GridControl>.Instance.SelectNextGridConfig();

        ZalvovexUtils.Singleton<BackgroundFader>.Instance.Fade(ZalvovexUtils.Singleton<GridControl>.Instance.selectedGridConfig.backgroundSprite);

        ZalvovexUtils.Singleton<CharacterControl>.Instance.ChangeCharacterMass(ZalvovexUtils.Singleton<GridControl>.Instance.selectedGridConfig.characterMass);

        // Realtime wait, so the half-second passes even when time is scaled to zero.
        yield return new WaitForSecondsRealtime(0.5f);

        ZalvovexUtils.Singleton<GameplayEventControl>.Instance.SetNextEventWithoutGenerating();

        this.NextTutorial();
    }

    public void NextTutorial()
    {
        if (this.currentTutorialState == eTutorialSteps.Finish)
        {
            this.QuitGame();
            return;
        }

        // Relies on the enum order: Initialize, EventSystem, Powerups, Move, MapChange,
        // MapChanging, Finish.
        this.ChangeTutorialState(this.currentTutorialState + 1);
    }

    private void StartEventTutorial()
    {
        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.ShowEventSystem();
    }

    private void StartPowerupTutorial()
    {
        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.ShowPowerup();
    }

    private void StartMoveTutorial()
    {
        this.SetNextGameplayEvent();
        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.ShowMoveTutorial();
        ZalvovexUtils.Singleton<CharacterControl>.Instance.characterMovement.SetEnabledDirection(CharactermovementControl.MoveDirections.Up);
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.NORMAL);
    }

    private void StartMatchTutorial()
    {
        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.HidePanel(null);

        // After the panel hides, the forced direction is reset, the map-change tutorial is shown
        // and gameplay pauses.
        this.DelayedCall(0.5f, () =>
        {
            ZalvovexUtils.Singleton<CharacterControl>.Instance.characterMovement.ResetForcedDirection();
            ZalvovexUtils.Singleton<TutorialCanvas>.Instance.ShowMapChangeTutorial();
            this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.PAUSED);
        }, true);
    }

    private void StartFinishTutorial()
    {
        ZalvovexUtils.Singleton<TutorialCanvas>.Instance.ShowFinishTutorial();
        this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.PAUSED);
    }

    private void ChangeTutorialState(eTutorialSteps nextStep)
    {
        this.currentTutorialState = nextStep;
        // Initialize has no case, so that value is only stored.
        switch (nextStep)
        {
            case eTutorialSteps.EventSystem:
                this.StartEventTutorial();
                break;
            case eTutorialSteps.Powerups:
                this.StartPowerupTutorial();
                break;
            case eTutorialSteps.Move:
                this.StartMoveTutorial();
                break;
            case eTutorialSteps.MapChange:
                this.StartMatchTutorial();
                break;
            case eTutorialSteps.MapChanging:
                // MapChanging shows nothing and only resumes NORMAL gameplay.
                this.gameStateManager.ChangeGameplayState(GameStateManager.GameplayStates.NORMAL);
                break;
            case eTutorialSteps.Finish:
                this.StartFinishTutorial();
                break;
        }
    }

    private void ChangeGameplayPauseState(bool isPaused)
    {
        this.gameStateManager.ChangeGameplayState(isPaused ? GameStateManager.GameplayStates.PAUSED : GameStateManager.GameplayStates.NORMAL);
    }

    enum eTutorialSteps { Initialize, EventSystem, Powerups, Move, MapChange, MapChanging, Finish  }

    private void FireOnScoreChangedEvent(int amount)
    {
        // The null check skips raising the event when nothing is subscribed.
        if (OnScoreChangedEvent != null)
        {
            OnScoreChangedEvent(amount);
        }
    }
}
