// Stand-in for the Smackware.Promises library: a promise that is kept once and then calls those waiting on it.
using System;
using System.Collections.Generic;

namespace Smackware.Promises
{
    /// <summary>
    /// A promise of a result to come. <see cref="Resolve"/> gives the result once; <see cref="WhenAnyResult"/> is
    /// called when there is a result (at once if there is one already).
    /// </summary>
    public class Promise
    {
        private readonly List<Action> _onAnyResult = new List<Action>();
        private bool _hasResult;

        #region Methods

        /// <summary>Keeps the promise and calls those waiting on it.</summary>
        public void Resolve()
        {
            if (_hasResult)
            {
                return;
            }
            _hasResult = true;

            List<Action> waiting = new List<Action>(_onAnyResult);
            _onAnyResult.Clear();
            foreach (Action action in waiting)
            {
                action();
            }
        }

        /// <summary>Calls the action when the promise has a result.</summary>
        public Promise WhenAnyResult(Action onResult)
        {
            if (onResult == null)
            {
                return this;
            }
            if (_hasResult)
            {
                onResult();
            }
            else
            {
                _onAnyResult.Add(onResult);
            }
            return this;
        }

        #endregion
    }
}
