// Stand-in for the Unity engine: the legacy Animation component, its states and clips (nothing moves).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An animation clip: a name and a length. A clip plays in zero time unless its length is set above 0.
    /// </summary>
    public sealed class AnimationClip : Object
    {
        private float _length;
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        /// <summary>A blank clip of length 0.</summary>
        public AnimationClip()
        {
            name = string.Empty;
        }

        /// <summary>Length in seconds (0 until set; the stand-in lets a start or a test set it).</summary>
        public float length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>The clip's events, in the order they were added.</summary>
        public AnimationEvent[] events
        {
            get { return _events.ToArray(); }
        }

        /// <summary>Adds an event: the clip calls that method on its GameObject's scripts when it plays past that time.</summary>
        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }

        /// <summary>
        /// Poses the GameObject at that time of the clip (nothing to pose here).
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    /// <summary>An animation event: the method a clip calls on its GameObject's scripts, and when.</summary>
    public sealed class AnimationEvent
    {
        /// <summary>Name of the method called.</summary>
        public string functionName { get; set; }

        /// <summary>Time in the clip, in seconds, at which it is called.</summary>
        public float time { get; set; }
    }

    /// <summary>
    /// The play state of one clip in an <see cref="Animation"/>: its time runs on the engine clock
    /// (Time.time) at its speed while enabled, and the state stops itself, rewound, at the clip's end
    /// (or at its start when playing backwards).
    /// </summary>
    public sealed class AnimationState
    {
        private readonly string _name;
        private readonly AnimationClip _clip;
        private float _speed = 1f;
        private bool _enabled;
        private float _baseTime;
        private float _baseClock;

        internal AnimationState(string name, AnimationClip clip)
        {
            _name = name;
            _clip = clip;
        }

        /// <summary>A copy for another Animation (a clone's).</summary>
        internal AnimationState(AnimationState source)
        {
            _name = source._name;
            _clip = source._clip;
            _speed = source._speed;
            _enabled = source._enabled;
            _baseTime = source._baseTime;
            _baseClock = source._baseClock;
        }

        #region Properties

        /// <summary>Name of the state.</summary>
        public string name { get { return _name; } }

        /// <summary>The clip it plays.</summary>
        public AnimationClip clip { get { return _clip; } }

        /// <summary>Length of the clip in seconds.</summary>
        public float length { get { return _clip.length; } }

        /// <summary>Whether the state plays.</summary>
        public bool enabled
        {
            get
            {
                Refresh();
                return _enabled;
            }
            set
            {
                Refresh();
                if (value && !_enabled)
                {
                    _baseClock = Time.time;
                }
                else if (!value && _enabled)
                {
                    _baseTime = CurrentTime();
                }
                _enabled = value;
                Refresh();
            }
        }

        /// <summary>Play speed: 1 is normal, -1 plays backwards.</summary>
        public float speed
        {
            get { return _speed; }
            set
            {
                Rebase();
                _speed = value;
            }
        }

        /// <summary>Current time in the clip in seconds.</summary>
        public float time
        {
            get
            {
                Refresh();
                return CurrentTime();
            }
            set
            {
                _baseTime = value;
                _baseClock = Time.time;
            }
        }

        /// <summary>Current time as a fraction of the clip's length.</summary>
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        #endregion

        #region Play state

        /// <summary>Starts the state from its current time.</summary>
        internal void Start()
        {
            _baseClock = Time.time;
            _enabled = true;
            Refresh();
        }

        /// <summary>Stops the state and rewinds it.</summary>
        internal void Stop()
        {
            _enabled = false;
            _baseTime = 0f;
            _baseClock = Time.time;
        }

        private float CurrentTime()
        {
            return _enabled ? _baseTime + (Time.time - _baseClock) * _speed : _baseTime;
        }

        private void Rebase()
        {
            _baseTime = CurrentTime();
            _baseClock = Time.time;
        }

        /// <summary>Stops and rewinds the state once its time has run past the clip's end (or start when backwards).</summary>
        private void Refresh()
        {
            if (!_enabled)
            {
                return;
            }
            float t = CurrentTime();
            if ((_speed >= 0f && t >= length) || (_speed < 0f && t <= 0f))
            {
                Stop();
            }
        }

        #endregion
    }

    /// <summary>
    /// The legacy Animation component: named states over clips, played on the engine clock. A state asked for
    /// by name is made on first use with a blank clip (as a scene would hold it), so a clip of length 0 plays
    /// in zero time.
    /// </summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        /// <summary>
        /// The states with the Animation they belong to. A clone's field copy shares the table; the clone
        /// then finds it is not the owner and takes a copy of its own.
        /// </summary>
        private sealed class StateTable
        {
            public Animation Owner;
            public readonly List<AnimationState> States = new List<AnimationState>();
        }

        private StateTable _table;
        private AnimationClip _clip;

        #region Properties

        /// <summary>The default clip (a blank one named after the GameObject until set).</summary>
        public AnimationClip clip
        {
            get
            {
                if (_clip == null)
                {
                    _clip = this[gameObject.name].clip;
                }
                return _clip;
            }
            set
            {
                _clip = value;
                if (value != null && Find(value.name) == null)
                {
                    Table.States.Add(new AnimationState(value.name, value));
                }
            }
        }

        /// <summary>Whether any state plays.</summary>
        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in Table.States)
                {
                    if (s.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>The state of that name (made with a blank clip on first use).</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = Find(name);
                if (state == null)
                {
                    AnimationClip blank = new AnimationClip();
                    blank.name = name;
                    state = new AnimationState(name, blank);
                    Table.States.Add(state);
                }
                return state;
            }
        }

        private StateTable Table
        {
            get
            {
                if (_table == null || !ReferenceEquals(_table.Owner, this))
                {
                    StateTable own = new StateTable();
                    own.Owner = this;
                    if (_table != null)
                    {
                        foreach (AnimationState s in _table.States)
                        {
                            own.States.Add(new AnimationState(s));
                        }
                    }
                    _table = own;
                }
                return _table;
            }
        }

        #endregion

        #region Methods

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            return Play(clip.name);
        }

        /// <summary>Plays the state of that name from its current time, stopping the others.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            foreach (AnimationState s in Table.States)
            {
                if (!ReferenceEquals(s, state))
                {
                    s.Stop();
                }
            }
            state.Start();
            foreach (AnimationEvent evt in state.clip.events)
            {
                MonoBehaviour receiver = Receiver(evt.functionName);
                if (receiver != null && state.speed != 0f)
                {
                    UnityStandIn.Scheduler.AddInvoke(receiver, evt.functionName, evt.time / Mathf.Abs(state.speed), 0f);
                }
            }
            return true;
        }

        /// <summary>The first script on the GameObject with a parameterless method of that name (an event's receiver).</summary>
        private MonoBehaviour Receiver(string functionName)
        {
            foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
            {
                if (UnityStandIn.Messages.FindParameterless(script.GetType(), functionName) != null)
                {
                    return script;
                }
            }
            return null;
        }

        /// <summary>Stops and rewinds every state.</summary>
        public void Stop()
        {
            foreach (AnimationState s in Table.States)
            {
                s.Stop();
            }
        }

        /// <summary>Stops and rewinds the state of that name.</summary>
        public void Stop(string name)
        {
            this[name].Stop();
        }

        /// <summary>Rewinds every state to time 0.</summary>
        public void Rewind()
        {
            foreach (AnimationState s in Table.States)
            {
                s.time = 0f;
            }
        }

        /// <summary>Rewinds the state of that name to time 0.</summary>
        public void Rewind(string name)
        {
            this[name].time = 0f;
        }

        /// <summary>Whether the state of that name plays.</summary>
        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.enabled;
        }

        /// <summary>The clip of that name (a blank one made on first use).</summary>
        public AnimationClip GetClip(string name)
        {
            return this[name].clip;
        }

        /// <summary>The states, in the order they were made.</summary>
        public IEnumerator GetEnumerator()
        {
            return Table.States.ToArray().GetEnumerator();
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in Table.States)
            {
                if (s.name == name)
                {
                    return s;
                }
            }
            return null;
        }

        #endregion
    }
}
