#region Using Statements
using System;
using System.Collections;
#endregion

namespace MideRel.Coroutines.Yields.ConcereteYields
{
	/// <summary>
	/// Yielded from a coroutine, waits one frame.
	/// </summary>
	public class WaitForFrame : IEnumerator
	{
		#region Fields

		private bool _hasWaited;

		#endregion

		#region Properties

		public object Current
		{
			get { return null; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The first call returns true so the runner waits one frame; the next call ends the wait.
		/// Reset lets an instance be reused.
		/// </summary>
		public bool MoveNext()
		{
			if (_hasWaited)
			{
				return false;
			}
			_hasWaited = true;
			return true;
		}

		public void Reset()
		{
			_hasWaited = false;
		}

		#endregion
	}
}
