// Stand-in for the Unity engine: the running of coroutines and of Invoke/InvokeRepeating calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>
    /// Coroutines (what they wait for and when they resume) and delayed calls of script methods.
    /// </summary>
    internal static class Scheduler
    {
        private const int WaitNextFrame = 0;
        private const int WaitTime = 1;
        private const int WaitEndOfFrame = 2;
        private const int WaitCoroutine = 3;
        private const int WaitCustom = 4;
        private const int WaitAsync = 5;

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
            public bool Cancelled;
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();

        /// <summary>True while the end-of-frame coroutines run.</summary>
        private static bool _inEndOfFrame;

        #region Coroutines

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner._destroyed)
            {
                // As in Unity: a call on a destroyed object throws.
                throw new NullReferenceException(string.Format("The object of type '{0}' has been destroyed but you are still trying to access it.", owner.GetType().Name));
            }
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name), owner);
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            _running.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine c)
        {
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c._owner);
                    c._done = true;
                    return;
                }
                if (c._done)
                {
                    return;
                }
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        c._done = true;
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                c._waitFrame = Time.frameCount;
                c._waitSetAtEnd = _inEndOfFrame;
                c._waitObject = yielded;
                if (yielded == null)
                {
                    c._waitKind = WaitNextFrame;
                }
                else if (yielded is WaitForSeconds)
                {
                    c._waitKind = WaitTime;
                    c._waitUntil = Time.time + ((WaitForSeconds)yielded)._seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    c._waitKind = WaitEndOfFrame;
                }
                else if (yielded is Coroutine)
                {
                    c._waitKind = ((Coroutine)yielded)._done ? WaitNextFrame : WaitCoroutine;
                }
                else if (yielded is CustomYieldInstruction)
                {
                    c._waitKind = WaitCustom;
                }
                else if (yielded is AsyncOperation)
                {
                    c._waitKind = WaitAsync;
                }
                else if (yielded is IEnumerator)
                {
                    c._stack.Push((IEnumerator)yielded);
                    continue;
                }
                else
                {
                    c._waitKind = WaitNextFrame;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            int frame = Time.frameCount;
            switch (c._waitKind)
            {
                case WaitEndOfFrame:
                    return endOfFrame && (frame > c._waitFrame || !c._waitSetAtEnd);
                case WaitNextFrame:
                    return !endOfFrame && frame > c._waitFrame;
                case WaitTime:
                    return !endOfFrame && frame > c._waitFrame && Time.time >= c._waitUntil;
                case WaitCoroutine:
                    return !endOfFrame && ((Coroutine)c._waitObject)._done;
                case WaitCustom:
                    if (endOfFrame || frame <= c._waitFrame)
                    {
                        return false;
                    }
                    try
                    {
                        return !((CustomYieldInstruction)c._waitObject).keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, c._owner);
                        return true;
                    }
                case WaitAsync:
                    return !endOfFrame && frame > c._waitFrame && ((AsyncOperation)c._waitObject).isDone;
            }
            return false;
        }

        /// <summary>Resumes every coroutine whose wait is over: the frame's pass (after Update) or its end (after LateUpdate).</summary>
        internal static void RunCoroutines(bool endOfFrame)
        {
            _inEndOfFrame = endOfFrame;
            try
            {
                foreach (Coroutine c in _running.ToArray())
                {
                    if (c._done)
                    {
                        continue;
                    }
                    if (c._owner._destroyed || !c._owner._gameObject.activeInHierarchy)
                    {
                        c._done = true;
                        continue;
                    }
                    if (Ready(c, endOfFrame))
                    {
                        Step(c);
                    }
                }
            }
            finally
            {
                _inEndOfFrame = false;
                _running.RemoveAll(x => x._done);
            }
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null)
            {
                c._done = true;
            }
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in _running)
            {
                if (ReferenceEquals(c._owner, owner) && c._methodName == methodName)
                {
                    c._done = true;
                }
            }
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _running)
            {
                if (ReferenceEquals(c._owner, owner) && c._routine == routine)
                {
                    c._done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _running)
            {
                if (ReferenceEquals(c._owner, owner))
                {
                    c._done = true;
                }
            }
        }

        #endregion

        #region Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + Math.Max(0f, delay), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Calls the invokes whose time has come; repeating ones are set for their next time.</summary>
        internal static void RunInvokes()
        {
            float now = Time.time;
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.Cancelled)
                {
                    continue;
                }
                if (e.Owner._destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Time > now)
                {
                    continue;
                }
                if (e.Repeat > 0f)
                {
                    e.Time += e.Repeat;
                    if (e.Time <= now)
                    {
                        e.Time = now + e.Repeat;
                    }
                }
                else
                {
                    e.Cancelled = true;
                }
                if (Messages.FindParameterless(e.Owner.GetType(), e.Method) == null)
                {
                    Debug.LogError(string.Format("Trying to Invoke method: {0}.{1} couldn't be called.", e.Owner.GetType().Name, e.Method), e.Owner);
                    continue;
                }
                Messages.Call(e.Owner, e.Method);
            }
            _invokes.RemoveAll(x => x.Cancelled);
        }

        #endregion

        internal static void Clear()
        {
            _running.Clear();
            _invokes.Clear();
            _inEndOfFrame = false;
        }
    }
}
