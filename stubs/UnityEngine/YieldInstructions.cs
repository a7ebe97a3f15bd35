// Stand-in for the Unity engine: what a coroutine may yield (YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine, CustomYieldInstruction).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the engine's yield instructions.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine once that many seconds of scaled time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;

        // What the coroutine waits for now.
        internal int _waitKind;
        internal object _waitObject;
        internal float _waitUntil;
        internal int _waitFrame;
        internal bool _waitSetAtEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
            _stack.Push(routine);
        }
    }

    /// <summary>A yield that keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }
}
