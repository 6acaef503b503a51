/*
 * Plays, stops and fades Unity AudioSources looked up by name in configs, and drives per-scene
 * ambient audio from the SceneManager events it subscribes to in Awake. When a scene load starts
 * it fades out whichever ambient source is playing. When a load ends it finds the first
 * AmbientSoundConfig listing that scene and fades that sound in to the config's volume. All fades
 * go through Fade, which tweens volume with LeanTween on the source's GameObject in unscaled time.
 * Name lookups return the first matching config, except PlaySound, which picks at random among all
 * configs that share a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioManager : ZalvovexUtils.Singleton<AudioManager>
{
    [Serializable]
    public class SoundConfig
    {
        public string name;
        public AudioSource audioSource;

        public void Play()
        {
            audioSource.Play();
        }

        public void Stop()
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// Maps a sound config name to the scenes that use it as ambient audio, with the volume its
    /// fade-in ends at.
    /// </summary>
    [Serializable]
    public class AmbientSoundConfig
    {
        public string soundConfigName;
        public List<SceneManager.Scenes> scenes;
        public float soundVolume = 1;
    }

    /// <summary>
    /// Name of the ambient sound last started for a scene; cleared once a fade-out started by a
    /// scene load or StopAmbient completes.
    /// </summary>
    private string currentAmbientName;

    public List<AmbientSoundConfig> ambientSoundConfig;
    [HideInInspector]
    public List<SoundConfig> configs;

    /// <summary>
    /// Duration in seconds of every fade, in and out, run through Fade.
    /// </summary>
    public float audioFadeOutTime = 2f;

    public void Awake()
    {
        // Subscribes here, so SceneManager.Instance must be available when this object wakes.
        RegiesterEventHandlers();
    }

    public void RegiesterEventHandlers()
    {
        SceneManager.Instance.OnSceneLoadStarted += OnSceneLoadStarted;
        SceneManager.Instance.OnSceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoadStarted()
    {
        FadeOut(GetPlayingAudioName(),()=>{
            currentAmbientName = string.Empty;
        });
    }
    private void OnSceneLoaded(SceneManager.Scenes scene)
    {
        // ambientConfig is non-null whenever config is, because GetConfigByScene only returns a
        // config after finding an ambient entry for the scene, so soundVolume below is read only
        // when both are set.
        var ambientConfig = GetAmbientConfig(scene);
        var config = GetConfigByScene(scene);
        if (config != null)
        {
            currentAmbientName = config.name;
            FadeIn(config.name, () =>
            {
               
            }, ambientConfig.soundVolume);
        }
    }

    public void SetMute(bool muted)
    {
        foreach(var config in configs)
        {
            config.audioSource.mute = muted;
        }
    }

    public void PlayAmbient(SceneManager.Scenes scene)
    {
        OnSceneLoaded(scene);
    }

    public void StopAmbient()
    {
        FadeOut(GetPlayingAudioName(), () => {
            currentAmbientName = string.Empty;
        });
    }

    public void PlaySound(string name)
    {
        var sound = GetSound(name);
        if(sound != null && sound.Count > 0)
        {
            // Random.Range with int arguments excludes the max, so with three configs of the same
            // name the index is 0, 1 or 2.
            AudioSource audio = sound[UnityEngine.Random.Range(0, sound.Count)];
            audio.Play();
        }
    }

    public void StopSound(string name)
    {
        // Stops only the first config with this name.
        foreach(var config in configs)
        {
            if (config.name.Equals(name))
            {
                config.Stop();
                break;
            }
        }
    }

    public void FadeOut(string name, Action callback = null)
    {
        var config = GetConfigByName(name);
        // With no matching config the fade is skipped and the callback runs immediately, so
        // callers waiting on it still proceed.
        if(config != null)
        {
            Fade(config.audioSource, false, name, callback);
        }
        else if (callback != null)
        {
            callback.Invoke();
        }
    }

    public void FadeIn(string name, Action callback = null, float targetVolume = 1f)
    {
        var config = GetConfigByName(name);
        if (config != null)
        {
            Fade(config.audioSource, true, name, callback, targetVolume);
        }
        else if (callback != null)
        {
            callback.Invoke();
        }
    }

    public void FadeOut(AudioSource audio, Action callback = null)
    {
        Fade(audio, false, this.name, callback);
    }

    public void FadeIn(AudioSource audio, Action callback = null)
    {
        Fade(audio, true, this.name, callback);
    }

    string GetPlayingAudioName()
    {
        // Checks ambient configs in list order and returns the first whose source is playing, or
        // an empty string when none is.
        var names = ambientSoundConfig.Select(m => m.soundConfigName);

        foreach(var name in names)
        {
            var config = GetConfigByName(name);
            if (config.audioSource.isPlaying)
                return name;
        }
        return string.Empty;
    }

    void Fade(AudioSource audioSource,bool modeIN,string name,Action callback = null, float fadeInTargetVolume = 1)
    {
        if (audioSource != null)
        {
            // A new fade replaces one still running on the same source, so a fade-out that ends
            // later cannot stop the source faded in since.
            LeanTween.cancel(audioSource.gameObject);
            // A fade-in restarts the source from silence, while a fade-out keeps it playing and
            // starts the tween from its current volume.
            if (modeIN)
            {
                audioSource.volume = 0;
                audioSource.Play();
            }

            LeanTween.value(audioSource.gameObject, modeIN ? 0 : audioSource.volume, modeIN ? fadeInTargetVolume : 0, audioFadeOutTime)
                .setOnComplete(() =>
                {
                    // Only a fade-out stops the source, once its volume reaches 0; a fade-in
                    // leaves it playing at the target volume.
                    if (!modeIN)
                    {
                        audioSource.Stop();
                    }
                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                })
                .setOnUpdate((float val) =>
                {
                    audioSource.volume = val;
                }).setIgnoreTimeScale(true);
        }
        else if (callback != null)
        {
            callback.Invoke();
        }
    }

   

    public List<AudioSource> GetSound(string name)
    {
        var ret = new List<AudioSource>();
        foreach(var config in configs)
        {
            if (config.name.Equals(name))
            {
                ret.Add(config.audioSource);
            }
        }
        return ret;
    }

    public SoundConfig GetConfigByName(string name)
    {
        foreach(var config in configs)
        {
            if (config.name.Equals(name))
            {
                return config;
            }
        }
        return null;
    }

    public SoundConfig GetConfigByScene(SceneManager.Scenes scene)
    {
       var ambientSoundConfig = GetAmbientConfig(scene);
        if (ambientSoundConfig != null)
        {
            var ret = GetConfigByName(ambientSoundConfig.soundConfigName);
            return ret;
        }
        return null;
    }

    public AmbientSoundConfig GetAmbientConfig(SceneManager.Scenes scene)
    {
        // Returns the first entry listing the scene, so list order decides which ambient sound
        // wins when several entries list the same scene.
        foreach (var config in ambientSoundConfig)
        {
            if (config.scenes.Contains(scene))
            {
                return config;
            }
        }
        return null;
    }
}
