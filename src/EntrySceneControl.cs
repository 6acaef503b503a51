/*
 * Loads the MenuCore scene as soon as the entry scene starts.
 */
using UnityEngine;

public class EntrySceneControl : MonoBehaviour
{
    void Start()
    {
        ZalvovexUtils.Singleton<SceneManager>.Instance.LoadScene(SceneManager.Scenes.MenuCore, null, true, true);
    }
}
