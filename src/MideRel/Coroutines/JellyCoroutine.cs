#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace MideRel.Coroutines
{
	/// <summary>
	/// Runs a routine and keeps what went wrong: an exception thrown by the routine, or by a routine
	/// it yields, ends the run and is kept in Exception instead of reaching the caller. It is an
	/// IEnumerator itself, so it can be passed to StartCoroutine or yielded from another coroutine.
	/// Routines yielded by the routine are run in place, as nested coroutines are; other yields
	/// (null, WaitForSeconds, a Coroutine) go on to whoever runs it.
	/// </summary>
	public class JellyCoroutine : IEnumerator
	{
		#region Fields

		private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
		private object _current;
		private bool _isRunElsewhere;
		private bool _isDone;

		#endregion

		#region Properties

		/// <summary>
		/// The exception that ended the routine, or null.
		/// </summary>
		public Exception Exception { get; private set; }

		public object Current
		{
			get { return _current; }
		}

		#endregion

		#region Constructors

		public JellyCoroutine(IEnumerator routine)
		{
			if (routine != null)
			{
				_routines.Push(routine);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Steps the routine. Once it is being run by StartJellyCoroutine, this only waits, a frame
		/// at a time, until that run ends.
		/// </summary>
		public bool MoveNext()
		{
			if (_isRunElsewhere)
			{
				_current = null;
				return !_isDone;
			}
			return Step();
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// The routine that StartJellyCoroutine starts: it steps this one to the end, while the
		/// JellyCoroutine itself only waits when yielded.
		/// </summary>
		internal IEnumerator Run()
		{
			// Set here, not inside the iterator, so a yield of this object before the runner's
			// first step already only waits.
			_isRunElsewhere = true;
			return RunSteps();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Called with each value the outer routine yields.
		/// </summary>
		protected virtual void OnYield(object value)
		{
		}

		#endregion

		#region Private Methods

		private IEnumerator RunSteps()
		{
			while (Step())
			{
				yield return _current;
			}
		}

		private bool Step()
		{
			if (_isDone)
			{
				return false;
			}

			try
			{
				while (_routines.Count > 0)
				{
					IEnumerator top = _routines.Peek();
					if (!top.MoveNext())
					{
						_routines.Pop();
						continue;
					}

					object yielded = top.Current;
					if (_routines.Count == 1)
					{
						OnYield(yielded);
					}

					IEnumerator nested = yielded as IEnumerator;
					if (nested != null && !ReferenceEquals(nested, this))
					{
						_routines.Push(nested);
						continue;
					}

					_current = yielded;
					return true;
				}
			}
			catch (Exception e)
			{
				Exception = e;
				_routines.Clear();
			}

			_isDone = true;
			_current = null;
			return false;
		}

		#endregion
	}

	/// <summary>
	/// A JellyCoroutine whose routine gives a result: Value is the last T the routine yielded.
	/// </summary>
	/// <typeparam name="T">The result type.</typeparam>
	public class JellyCoroutine<T> : JellyCoroutine
	{
		#region Properties

		/// <summary>
		/// The last T yielded by the routine, or default when it yielded none.
		/// </summary>
		public T Value { get; private set; }

		#endregion

		#region Constructors

		public JellyCoroutine(IEnumerator routine) : base(routine)
		{
		}

		#endregion

		#region Protected Methods

		protected override void OnYield(object value)
		{
			if (value is T)
			{
				Value = (T)value;
			}
		}

		#endregion
	}
}
