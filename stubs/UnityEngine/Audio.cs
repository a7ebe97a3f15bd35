// Stand-in for the Unity engine: audio clips and sources, holders of what the code sets (nothing is heard).
namespace UnityEngine
{
    /// <summary>
    /// A sound asset: a name and a length.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private float _length;

        /// <summary>A blank clip of length 0 (a placeholder for art).</summary>
        internal AudioClip()
        {
            name = string.Empty;
        }

        /// <summary>Length in seconds (0 until set; the stand-in lets a start or a test set it).</summary>
        public float length
        {
            get { return _length; }
            set { _length = value; }
        }
    }

    /// <summary>
    /// A sound source. Play plays its clip on the engine clock (Time.time): it plays for the clip's length
    /// divided by the pitch, or until stopped when it loops.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private bool _loop;
        private float _pitch = 1f;
        private float _volume = 1f;
        private bool _played;
        private float _playedAt;

        #region Properties

        /// <summary>The clip Play plays.</summary>
        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        /// <summary>Whether Play loops the clip.</summary>
        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>Play speed (1 is normal).</summary>
        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        /// <summary>Volume in [0, 1].</summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        /// <summary>Whether the clip plays now.</summary>
        public bool isPlaying
        {
            get
            {
                if (!_played || _clip == null)
                {
                    return false;
                }
                if (_loop)
                {
                    return true;
                }
                float duration = _pitch != 0f ? _clip.length / System.Math.Abs(_pitch) : float.PositiveInfinity;
                return Time.time - _playedAt < duration;
            }
        }

        #endregion

        #region Methods

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            _played = true;
            _playedAt = Time.time;
        }

        /// <summary>Stops the clip.</summary>
        public void Stop()
        {
            _played = false;
        }

        /// <summary>Plays a clip once over whatever plays (nothing to hear, nothing kept).</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        #endregion
    }
}
