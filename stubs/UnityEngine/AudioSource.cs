// Stand-in for Unity's AudioSource (UnityEngine): records what plays.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is heard: a source holds its clip and settings, knows whether it is playing
    /// (a clip plays for its length in game time, a looping one until stopped) and records every
    /// clip it starts in <see cref="Played"/> (all sources) and <see cref="PlayCount"/> (this source).
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        /// <summary>Every start of a clip, oldest first: "name" or "name (muted)".</summary>
        public static readonly List<string> Played = new List<string>();

        private bool _playing;
        private float _startTime;
        private float _length;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int PlayCount { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (!_playing) return false;
                if (loop) return true;
                if (Time.time - _startTime < _length) return true;
                _playing = false;
                return false;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            Begin(clip);
        }

        public void Stop()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null) return;
            Record(oneShot);
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            PlayOneShot(oneShot);
        }

        private void Begin(AudioClip started)
        {
            _playing = true;
            _startTime = Time.time;
            _length = started.length;
            Record(started);
        }

        private void Record(AudioClip started)
        {
            PlayCount++;
            Played.Add(mute ? started.name + " (muted)" : started.name);
        }
    }
}
