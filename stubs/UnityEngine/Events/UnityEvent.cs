// Stand-in for the Unity engine: UnityEvent and UnityAction, the listener lists of UI events.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A call with no argument.</summary>
    public delegate void UnityAction();

    /// <summary>A call with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Base of the UI event lists.</summary>
    public abstract class UnityEventBase
    {
    }

    /// <summary>A list of listeners called by Invoke, in the order they were added.</summary>
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>A list of listeners with one argument.</summary>
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
