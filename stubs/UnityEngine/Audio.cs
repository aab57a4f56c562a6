// Stand-in for the Unity engine: audio. Nothing is heard; what plays and stops is written to
// UnityEngine.StandIn.AudioLog for the tests to read.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>One entry per call, e.g. "play main_bg", "stop main_bg".</summary>
    public static class AudioLog
    {
        public static readonly List<string> Entries = new List<string>();

        internal static void Add(string what, AudioClip clip) => Entries.Add(what + " " + (clip == null ? "(none)" : clip.name));
    }
}

namespace UnityEngine
{
    /// <summary>A clip asset; blank here, known by its name.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            StandIn.AudioLog.Add("play", clip);
        }

        public void Stop()
        {
            isPlaying = false;
            StandIn.AudioLog.Add("stop", clip);
        }

        public void PlayOneShot(AudioClip oneShot) => StandIn.AudioLog.Add("play one shot", oneShot);
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Mixer asset type; the game only imports its namespace.</summary>
    public class AudioMixer : Object { }
}
