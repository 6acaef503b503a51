/*
 * Singleton that drives the menu: on start it either shows a loading layer and logs in, or, when
 * already logged in, goes straight to the main menu. Menu sections are scenes loaded additively;
 * ChangeMenuItem covers the swap with a fade layer, unloads the previous scene, loads the new one
 * and fades back out. selectedScene tracks the loaded section, and Escape returns to the main menu
 * from any other one.
 */
using System.Collections;
using UnityEngine;

public class MenuControl : ZalvovexUtils.Singleton<MenuControl> {
    /// <summary>
    /// Null until the first section loads, so the first fading change skips the unload.
    /// </summary>
    private SceneManager.Scenes? selectedScene;
    public CanvasGroup loadingLayer, sceneChangeLayer;
    public CanvasFader screenFader;
    /// <summary>
    /// Static, so the menu music starts once per run even if this object is recreated.
    /// </summary>
    private static bool initializedMusic;

    private void Start () {
        // Normal time is needed here: the scaled one-second wait in StartLoggingIn would never end
        // at time scale 0.
        Time.timeScale = 1;
        if (!ZalvovexUtils.Singleton<BackendManager>.Instance.IsLoggedIn) {
            ShowLoadingScreen();
            StartCoroutine(StartLoggingIn());
        } else {
            StartCoroutine(StartMainMenu());
        }
    }

    private void InitializeMainMenuMusic()
    {
        if (!initializedMusic)
        {
            ZalvovexUtils.Singleton<AudioManager>.Instance.PlayAmbient(SceneManager.Scenes.MenuCore);
            initializedMusic = true;
        }
    }

    private void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && selectedScene.HasValue && selectedScene.Value != SceneManager.Scenes.MainMenu) {
            LoadMenuItem(SceneManager.Scenes.MainMenu);
        }
    }
    #region Main Menu
    private IEnumerator StartMainMenu () {
        // Waits one frame, then builds the header and loads the main menu without the fade layer.
        yield return null;
        ZalvovexUtils.Singleton<HeaderControl>.Instance.Initialize();
        ChangeMenuItem(SceneManager.Scenes.MainMenu, false);
    }
    #endregion

    #region Loading
    private IEnumerator StartLoggingIn () {
        yield return new WaitForSeconds (1);
        ZalvovexUtils.Singleton<BackendManager>.Instance.Login(LoginSuccess, LoginFailed);
    }
    #endregion

    public void LoadMenuItem (SceneManager.Scenes menuItem) {
        ChangeMenuItem(menuItem);
    }
    private void LoginSuccess (string userID) {
        HideLoadingScreen(() => {
            InitializeMainMenuMusic();
            ZalvovexUtils.Singleton<HeaderControl>.Instance.Initialize();
            ChangeMenuItem(SceneManager.Scenes.MainMenu, false);
        });
    }
    /// <summary>
    /// A failed login still continues into the main menu after logging the error, just like a
    /// successful one.
    /// </summary>
    private void LoginFailed (string errorMessage) {
        Debug.LogError("Login falied: " + errorMessage);
        HideLoadingScreen(() => {
            InitializeMainMenuMusic();
            ZalvovexUtils.Singleton<HeaderControl>.Instance.Initialize();
            ChangeMenuItem(SceneManager.Scenes.MainMenu, false);
        });
    }

    private void ShowLoadingScreen () {
        loadingLayer.gameObject.SetActive(true);
        // Set fully opaque at once, without a fade, so the loading layer covers the menu from the
        // first frame.
        loadingLayer.alpha = 1;
    }
    private void HideLoadingScreen (System.Action callback) {
        screenFader.Fade(loadingLayer, CanvasFader.FadeDirection.FadeOut, () => {
            loadingLayer.gameObject.SetActive(false);
            callback?.Invoke();
        });
    }
    private void ChangeMenuItem (SceneManager.Scenes menuItem, bool autoFade = true) {
        if (autoFade) {
            sceneChangeLayer.gameObject.SetActive(true);
            sceneChangeLayer.alpha = 0;
            // Every scene call happens after the cover has faded fully in, and the cover fades out
            // only after the new scene has loaded.
            screenFader.Fade(sceneChangeLayer, CanvasFader.FadeDirection.FadeIn, () => {
                if (selectedScene.HasValue) {
                    ZalvovexUtils.Singleton<SceneManager>.Instance.UnLoadSceneAsync(selectedScene.Value, () => {
                        selectedScene = menuItem;
                        ZalvovexUtils.Singleton<SceneManager>.Instance.LoadSceneAdditive(menuItem, () => {
                            screenFader.Fade(sceneChangeLayer, CanvasFader.FadeDirection.FadeOut, () => {
                                sceneChangeLayer.gameObject.SetActive(false);
                            });
                        });
                    });
                } else {
                    selectedScene = menuItem;
                    ZalvovexUtils.Singleton<SceneManager>.Instance.LoadSceneAdditive(menuItem, () => {
                        screenFader.Fade(sceneChangeLayer, CanvasFader.FadeDirection.FadeOut, () => {
                            sceneChangeLayer.gameObject.SetActive(false);
                        });
                    });
                }

            });
        } else {
            // No scene is unloaded on this path; it is used for the first main menu load.
            selectedScene = menuItem;
            ZalvovexUtils.Singleton<SceneManager>.Instance.LoadSceneAdditive(menuItem);
        }
    }
}
