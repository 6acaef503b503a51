/*
 * Loads and unloads Unity scenes by the name of a Scenes enum value, wrapping a full load in a
 * screen fade and raising events around it. A full load raises OnSceneLoadStarted, fades the
 * screen in and raises OnSceneFadedOut. It then loads the scene, frees unused assets, fades back
 * out, runs the caller's callback and finally raises OnSceneLoaded. isSceneLoading is true for
 * that whole span. Additive loads and unloads skip the fader and the events and only run their
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneManager : ZalvovexUtils.Singleton<SceneManager> {
	
	/// <summary>
	/// Member names must match scene names in the build, because loads pass scene.ToString().
	/// </summary>
	public enum Scenes
	{
		MenuCore,
		MainMenu,
		Shop,
		Leaderboard,
		Profile,
		Gameplay,
		Tutorial,
	}

	/// <summary>
	/// True from the start of a full load until just before OnSceneLoaded fires; additive loads
	/// leave it unchanged.
	/// </summary>
	public bool isSceneLoading { get; private set; }

	public CanvasFader screenFader;
	public CanvasGroup canvasGroup;

	public delegate void OnSceneLoadStartedHandler();
	public event OnSceneLoadStartedHandler OnSceneLoadStarted;

	public delegate void OnSceneLoadedHandler(Scenes scene);
	public event OnSceneLoadedHandler OnSceneLoaded;

	public delegate void OnSceneFadedOutHandler(Scenes scene);
	public event OnSceneFadedOutHandler OnSceneFadedOut;

	public void LoadScene(Scenes scene, Action callback = null, bool autoFadeOut = true, bool autoFadeIn = true) {
		StartCoroutine(LoadSceneAssync(scene,callback,autoFadeOut,autoFadeIn));
	}

    public void LoadSceneAdditive(Scenes scene, Action callback = null)
    {
        StartCoroutine(LoadSceneAdditiveAssync(scene, callback));
    }

    public void UnLoadSceneAsync(Scenes scene, Action callback = null)
    {
        StartCoroutine(UnloadSceneAsync(scene, callback));
    }

	public void FadeScene(CanvasFader.FadeDirection direction, Action callback = null)
	{
		// The fader is activated before any fade and hidden again only after a FadeOut finishes,
		// so after a FadeIn it stays active.
		screenFader.gameObject.SetActive(true);
		screenFader.Fade (canvasGroup, direction, () => {
            if(direction == CanvasFader.FadeDirection.FadeOut)
            {
                screenFader.gameObject.SetActive(false);
            }

			if (callback != null) {
				callback ();
			}
		});
	}

    IEnumerator _LoadSceneAdditive(Scenes scene, Action callback = null)
    {
        GC.Collect();
        yield return Resources.UnloadUnusedAssets();
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene.ToString(), UnityEngine.SceneManagement.LoadSceneMode.Additive);

    }

    IEnumerator UnloadSceneAsync(Scenes scene, Action callback = null)
    {
        yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene.ToString());
        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator LoadSceneAdditiveAssync(Scenes scene, Action callback = null)
    {
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene.ToString(), UnityEngine.SceneManagement.LoadSceneMode.Additive);
        if (callback != null)
        {
            callback();
        }
    }

	IEnumerator LoadSceneAssync(Scenes scene, Action callback = null, bool autoFade = true, bool autoFadeIn = true) {
		isSceneLoading = true;
		FireSceneLoadStartedEvent ();
		
		// Falls back to any CanvasFader in the scene when none is assigned; if none is found, the
		// fades are skipped but the load still runs.
		CheckScreenFaderComponent();

		if (screenFader != null && autoFade) {
			screenFader.gameObject.SetActive (true);
			screenFader.Fade (canvasGroup, CanvasFader.FadeDirection.FadeIn);
			// Realtime waits keep the fade timing independent of Time.timeScale.
			yield return new WaitForSecondsRealtime (screenFader.FadeTime);
		}

		FireSceneFadedOutEvent (scene);

		yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (scene.ToString());

        // Collection and asset unloading run after the new scene is in and before the fade back
        // out.
        GC.Collect();
        yield return Resources.UnloadUnusedAssets();

        if (screenFader != null && autoFadeIn) {
			screenFader.Fade (canvasGroup, CanvasFader.FadeDirection.FadeOut);
			yield return new WaitForSecondsRealtime (screenFader.FadeTime);
		}

        // The caller's callback runs before isSceneLoading resets and before OnSceneLoaded fires.
        if (callback != null)
        {
            callback.Invoke();
        }

        isSceneLoading = false;
		FireSceneLoadedEvent(scene);
	}

	private void CheckScreenFaderComponent()
	{
		if (screenFader == null) {
			screenFader = FindObjectOfType<CanvasFader> ();
		}
	}

	private void FireSceneLoadedEvent(Scenes scene)
	{
		if (OnSceneLoaded != null) {
			OnSceneLoaded (scene);
		}
	}

	public void FireSceneFadedOutEvent(Scenes scene)
	{
		if (OnSceneFadedOut != null) {
			OnSceneFadedOut (scene);
		}
	}

	private void FireSceneLoadStartedEvent()
	{
		if (OnSceneLoadStarted != null) {
			OnSceneLoadStarted ();
		}
	}
}
