// Stand-in for Sonigon, the game's sound library: nothing plays; each call is noted in SoundManager.Instance.Calls.
using System.Collections.Generic;
using Sonigon.Internal;
using UnityEngine;

namespace Sonigon
{
    public class SoundEvent
    {
        public string name;
    }

    public abstract class SoundParameterBase
    {
    }

    public class SoundParameterIntensity : SoundParameterBase
    {
        public float intensity;

        /// <summary>
        /// This stub ignores updateMode, while in Sonigon it sets whether the intensity is read
        /// once or kept up to date while the sound plays.
        /// </summary>
        public SoundParameterIntensity(float intensity = 1f, UpdateMode updateMode = UpdateMode.Once)
        {
            this.intensity = intensity;
        }
    }

    public class SoundManager
    {
        public static SoundManager Instance { get; } = new SoundManager();

        // e.g. "Play Grow wail", "PlayAtPosition Grow explosion (1.0, 2.0, 0.0)", "Stop Grow wail".
        public readonly List<string> Calls = new List<string>();

        public void Play(SoundEvent soundEvent, Transform owner, params SoundParameterBase[] soundParameters)
        {
            Calls.Add("Play " + soundEvent?.name);
        }

        public void PlayAtPosition(SoundEvent soundEvent, Transform owner, Vector3 position, params SoundParameterBase[] soundParameters)
        {
            Calls.Add("PlayAtPosition " + soundEvent?.name + " " + position);
        }

        public void Stop(SoundEvent soundEvent, Transform owner, bool allowFadeOut = true)
        {
            Calls.Add("Stop " + soundEvent?.name);
        }
    }
}

namespace Sonigon.Internal
{
    public enum UpdateMode
    {
        Once,
        Continuous,
    }
}
