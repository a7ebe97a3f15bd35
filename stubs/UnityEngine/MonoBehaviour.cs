// Stand-in for the Unity engine: MonoBehaviour, the base of scripts (coroutines, Invoke, print).
using System;
using System.Collections;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// The base of every script. The engine calls its Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy
    /// and other messages by reflection, private ones too.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private Action _updateCall;
        private Action _lateUpdateCall;
        private bool _callsBound;

        /// <summary>This script's Update, bound once, or null.</summary>
        internal Action UpdateCall
        {
            get
            {
                BindCalls();
                return _updateCall;
            }
        }

        /// <summary>This script's LateUpdate, bound once, or null.</summary>
        internal Action LateUpdateCall
        {
            get
            {
                BindCalls();
                return _lateUpdateCall;
            }
        }

        private void BindCalls()
        {
            if (!_callsBound)
            {
                _callsBound = true;
                _updateCall = Messages.Bind(this, "Update");
                _lateUpdateCall = Messages.Bind(this, "LateUpdate");
            }
        }

        #region Coroutines

        /// <summary>Runs the routine now up to its first yield, then each frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine, null);
        }

        /// <summary>Starts the coroutine returned by the named method of this script.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.CallForEnumerator(this, methodName, value);
            if (routine == null)
            {
                Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName), this);
                return null;
            }
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Scheduler.StopByName(this, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.StopByRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }

        #endregion

        #region Invoke

        /// <summary>Calls the named method of this script after time seconds (scaled time).</summary>
        public void Invoke(string methodName, float time)
        {
            Scheduler.AddInvoke(this, methodName, time, -1f);
        }

        /// <summary>Calls the named method after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return Scheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }

        #endregion

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
