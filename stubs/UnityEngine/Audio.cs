// Stand-in for Unity's UnityEngine.AudioSource and AudioClip (plain, no sound).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;
        [NonSerialized] bool playing;

        public bool isPlaying => playing;

        /// <summary>
        /// isPlaying stays true until Stop, while Unity's turns false when the clip ends.
        /// </summary>
        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
