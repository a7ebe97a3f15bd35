// Stand-in for the Unity engine: the particle system, a holder of its play state (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// A particle system. It keeps whether it plays, is paused or stopped, and how many particles it holds;
    /// once played it plays until stopped (Unity's default looping system).
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// One particle.
        /// </summary>
        public struct Particle
        {
        }

        private bool _playing;
        private bool _paused;
        private int _particleCount;
        private float _startLifetime = 5f;

        #region Properties

        /// <summary>Whether it plays (false when paused or stopped).</summary>
        public bool isPlaying { get { return _playing && !_paused; } }

        /// <summary>Whether it is paused.</summary>
        public bool isPaused { get { return _paused; } }

        /// <summary>Length of one emission cycle in seconds (Unity's default, 5).</summary>
        public float duration { get { return 5f; } }

        /// <summary>Life of a new particle in seconds (5 until set).</summary>
        public float startLifetime
        {
            get { return _startLifetime; }
            set { _startLifetime = value; }
        }
        #endregion

        #region Methods

        /// <summary>Starts or resumes playing, with the child systems.</summary>
        public void Play()
        {
            Play(true);
        }

        /// <summary>Starts or resumes playing, with the child systems when withChildren.</summary>
        public void Play(bool withChildren)
        {
            _playing = true;
            _paused = false;
            ForChildren(withChildren, p => p.Play(false));
        }

        /// <summary>Stops emitting, with the child systems.</summary>
        public void Stop()
        {
            Stop(true);
        }

        /// <summary>Stops emitting, with the child systems when withChildren.</summary>
        public void Stop(bool withChildren)
        {
            _playing = false;
            _paused = false;
            ForChildren(withChildren, p => p.Stop(false));
        }

        /// <summary>Pauses, with the child systems.</summary>
        public void Pause()
        {
            Pause(true);
        }

        /// <summary>Pauses, with the child systems when withChildren.</summary>
        public void Pause(bool withChildren)
        {
            if (_playing)
            {
                _paused = true;
            }
            ForChildren(withChildren, p => p.Pause(false));
        }

        /// <summary>Removes all particles, with the child systems.</summary>
        public void Clear()
        {
            Clear(true);
        }

        /// <summary>Removes all particles, with the child systems when withChildren.</summary>
        public void Clear(bool withChildren)
        {
            _particleCount = 0;
            ForChildren(withChildren, p => p.Clear(false));
        }

        /// <summary>Emits count particles at once.</summary>
        public void Emit(int count)
        {
            _particleCount += count;
        }

        /// <summary>Replaces the particles with the first size of the array.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            _particleCount = size;
        }

        private void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(p, this))
                {
                    action(p);
                }
            }
        }

        #endregion
    }
}
