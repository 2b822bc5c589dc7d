// Stand-in for the Unity engine: Animator (named parameters, played state) and audio (sources, placeholder clips); nothing is heard or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        /// <summary>True for the state's name, with or without its layer ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            return this.name != null && (name == this.name || name.EndsWith("." + this.name, StringComparison.Ordinal));
        }
    }

    /// <summary>Holds named bool and float parameters and the state last played; a copy starts with none set.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] string state;
        [NonSerialized] float stateStart;

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        /// <summary>Starts the named state at normalizedTime (a negative infinity keeps the present time when it is already playing).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime) && state == stateName) return;
            state = stateName;
            stateStart = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        /// <summary>The state last played; normalizedTime counts seconds since it began, scaled by speed (clips are one second long here).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { name = state, normalizedTime = (Time.time - stateStart) * speed };
        }
    }

    /// <summary>A placeholder sound: a name and a length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        AudioClip() { }

        /// <summary>The engine's way to make a clip from nothing: lengthSamples at frequency give its length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }

        /// <summary>A host's placeholder clip lasting lengthSeconds (mono, 44100 Hz).</summary>
        public static AudioClip Create(string name, float lengthSeconds)
        {
            return Create(name, (int)MathF.Round(lengthSeconds * 44100f), 1, 44100, false);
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
