#region Using Statements
using System;
using System.Collections;
using MideRel.Coroutines;
using MideRel.Extensions;
using UnityEngine;
#endregion

namespace MideRel.Utils
{
	/// <summary>
	/// A component on an object that lives across scene loads, for library code that is not a
	/// MonoBehaviour: it runs their coroutines and tells them when a level was loaded.
	/// </summary>
	public class JBMonoHelper : MonoBehaviour
	{
		#region Constants

		private const string HELPER_OBJECT_NAME = "JBMonoHelper";

		#endregion

		#region Fields

		private static JBMonoHelper _helper;

		#endregion

		#region Events

		/// <summary>
		/// Fired after each level load.
		/// </summary>
		public event Action LevelWasLoaded;

		#endregion

		#region Properties

		/// <summary>
		/// The helper; created, and kept through level loads, on first access.
		/// </summary>
		public static JBMonoHelper HelperGameObject
		{
			get
			{
				if (_helper == null)
				{
					GameObject helperObject = new GameObject(HELPER_OBJECT_NAME);
					DontDestroyOnLoad(helperObject);
					_helper = helperObject.AddComponent<JBMonoHelper>();
				}
				return _helper;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Runs the routine on the helper; yield the result to wait for it, then read its Exception.
		/// </summary>
		public JellyCoroutine StartJellyCoroutine(IEnumerator routine)
		{
			JellyCoroutine jellyCoroutine = routine as JellyCoroutine ?? new JellyCoroutine(routine);
			StartCoroutine(jellyCoroutine.Run());
			return jellyCoroutine;
		}

		/// <summary>
		/// Runs the routine on the helper; yield the result to wait for it, then read its Value (the
		/// last T the routine yielded) and Exception.
		/// </summary>
		public JellyCoroutine<T> StartJellyCoroutine<T>(IEnumerator routine)
		{
			JellyCoroutine<T> jellyCoroutine = routine as JellyCoroutine<T> ?? new JellyCoroutine<T>(routine);
			StartCoroutine(jellyCoroutine.Run());
			return jellyCoroutine;
		}

		#endregion

		#region Unity Methods

		private void OnLevelWasLoaded(int level)
		{
			LevelWasLoaded.SafeInvoke();
		}

		#endregion
	}
}
