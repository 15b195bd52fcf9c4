// Stand-in for Unity's AudioSource (UnityEngine): knows whether it plays.
namespace UnityEngine
{
    /// <summary>
    /// Nothing is heard: a source holds its clip and settings and knows whether it is playing
    /// (a clip plays for its length in game time, a looping one until stopped).
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;
        private float _length;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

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

        private void Begin(AudioClip started)
        {
            _playing = true;
            _startTime = Time.time;
            _length = started.length;
        }
    }
}
