// Stand-in for the Unity engine: the Animator component and its state info (nothing moves).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// What an Animator layer is playing: the state's length (0: states play in zero time) and how far it has got.
    /// </summary>
    public struct AnimatorStateInfo
    {
        private readonly float _length;
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(float length, float normalizedTime)
        {
            _length = length;
            _normalizedTime = normalizedTime;
        }

        /// <summary>Length of the state in seconds.</summary>
        public float length { get { return _length; } }

        /// <summary>How far the state has got: 1 when it has played once.</summary>
        public float normalizedTime { get { return _normalizedTime; } }
    }

    /// <summary>
    /// An Animator: keeps the state last played. Its states have no clips here, so they play in zero time; a state
    /// may leave values set as its clip's last key would (a prefab lists them: state, component type, property, value).
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private string _state = string.Empty;

        [SerializeField]
        private List<AnimatorStateEnd> _stateEnds = new List<AnimatorStateEnd>();

        /// <summary>
        /// Plays the state of that name.
        /// </summary>
        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// <summary>
        /// Plays the state of that name on a layer.
        /// </summary>
        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        /// <summary>
        /// Plays the state of that name on a layer from a normalized time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName ?? string.Empty;
            foreach (AnimatorStateEnd end in _stateEnds)
            {
                if (end.state == _state)
                {
                    end.Apply(gameObject);
                }
            }
        }

        /// <summary>
        /// The state a layer plays now (one layer here).
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(0f, 1f);
        }
    }
}

namespace UnityStandIn
{
    /// <summary>
    /// A value an Animator state leaves set when it has played: a property (or field) of a component on the
    /// Animator's object, e.g. a fade-in's CanvasGroup alpha 1.
    /// </summary>
    [Serializable]
    public sealed class AnimatorStateEnd
    {
        public string state;
        public string component;
        public string property;
        public float value;

        internal void Apply(GameObject go)
        {
            Component target = go.GetComponent(component);
            if (target == null)
            {
                return;
            }
            PropertyInfo p = target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, Convert.ChangeType(value, p.PropertyType));
                return;
            }
            FieldInfo f = target.GetType().GetField(property, BindingFlags.Instance | BindingFlags.Public);
            if (f != null)
            {
                f.SetValue(target, Convert.ChangeType(value, f.FieldType));
            }
        }
    }
}
