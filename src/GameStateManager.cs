/*
 * Tracks the current gameplay state and maps each change onto Unity's global Time.timeScale.
 * NORMAL runs time at 1, while PREPARE, PAUSED and ENDING freeze it at 0. A request for the state
 * already held is ignored, and construction moves from the default NONE into PREPARE.
 */
using UnityEngine;

public class GameStateManager 
{
    public enum GameplayStates
    {
        NONE,
        PREPARE,
        NORMAL,
        PAUSED,
        ENDING
    }

    public GameStateManager.GameplayStates gameplayState
    {
        get;
        private set;
    }

    public GameStateManager()
    {
        this.ChangeGameplayState(GameStateManager.GameplayStates.PREPARE);
    }

    public void ChangeGameplayState(GameStateManager.GameplayStates newState)
    {
        // Same-state requests skip both the time scale write and the log. NONE has no case, so
        // entering it only records and logs the state.
        if (newState != this.gameplayState)
        {
            switch (newState)
            {
                case GameStateManager.GameplayStates.PREPARE:
                    this.PauseGame(false);
                    break;
                case GameStateManager.GameplayStates.PAUSED:
                    this.PauseGame(true);
                    break;
                case GameStateManager.GameplayStates.ENDING:
                    this.PauseGame(false);
                    break;
                case GameStateManager.GameplayStates.NORMAL:
                    this.ResumeGame();
                    break;
            }
            Debug.Log("Gameplay state changed to: " + newState);
            this.gameplayState = newState;
        }
    }

    private void PauseGame(bool showPausePopup)
    {
        Time.timeScale = 0f;
    }

    private void ResumeGame()
    {
        Time.timeScale = 1f;
    }
}
