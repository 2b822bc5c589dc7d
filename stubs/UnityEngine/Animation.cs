// Stand-in for the Unity engine: Animator (named parameters) and audio (sources, placeholder clips); nothing is heard or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Holds named bool and float parameters; a copy starts with none set.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        /// <summary>Nothing is drawn and nothing asks which state plays, so playing one changes nothing here.</summary>
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    /// <summary>A placeholder sound: a name and a length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        AudioClip() { }

        /// <summary>A host's placeholder clip lasting lengthSeconds, in whole samples at 44100 Hz.</summary>
        public static AudioClip Create(string name, float lengthSeconds)
        {
            return new AudioClip { name = name, length = (int)MathF.Round(lengthSeconds * 44100f) / 44100f };
        }
    }

    /// <summary>Plays its clip silently: isPlaying holds from Play until Stop, the clip's end (unless loop) or the source switching off.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        public bool isPlaying
        {
            get { return playing && clip != null && isActiveAndEnabled && (loop || Time.time - startedAt < clip.length); }
        }

        /// <summary>Starts the clip from its beginning; a switched-off source or one without a clip stays silent.</summary>
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            startedAt = Time.time;
        }

        public void Stop() { playing = false; }

        // Called by the engine loop when the source is switched off or its object deactivated.
        void OnDisable() { playing = false; }
    }
}
