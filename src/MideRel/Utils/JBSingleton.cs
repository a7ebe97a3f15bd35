#region Using Statements
using System.Collections;
using MideRel.Coroutines;
using UnityEngine;
#endregion

namespace MideRel.Utils
{
	/// <summary>
	/// Library singleton: the object registers itself as Instance in Awake and runs Init there (or
	/// when Instance first finds it in the scene, if that comes earlier). With no such object in the
	/// scene, Instance is null.
	/// </summary>
	/// <typeparam name="T">The deriving class.</typeparam>
	public class JBSingleton<T> : MonoBehaviour where T : JBSingleton<T>
	{
		#region Fields

		private static T _instance;
		private bool _isInit;

		#endregion

		#region Properties

		/// <summary>
		/// The live singleton, or null when there is none in the scene.
		/// </summary>
		public static T Instance
		{
			get
			{
				if (IsAlive(_instance))
				{
					return _instance;
				}

				_instance = Object.FindObjectOfType<T>();
				if (!IsAlive(_instance))
				{
					_instance = null;
					return null;
				}
				_instance.InitOnce();
				return IsAlive(_instance) ? _instance : null;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets the singleton up; the base has nothing to set up.
		/// </summary>
		public virtual void Init()
		{
		}

		/// <summary>
		/// Runs the routine as a coroutine of this object and returns its JellyCoroutine, which can be
		/// yielded to wait for it and read its Exception afterwards.
		/// </summary>
		public JellyCoroutine StartJellyCoroutine(IEnumerator routine)
		{
			JellyCoroutine jellyCoroutine = routine as JellyCoroutine ?? new JellyCoroutine(routine);
			StartCoroutine(jellyCoroutine.Run());
			return jellyCoroutine;
		}

		#endregion

		#region Unity Methods

		protected virtual void Awake()
		{
			if (!IsAlive(_instance))
			{
				_instance = (T)this;
			}
			InitOnce();
		}

		protected virtual void OnDestroy()
		{
			if (ReferenceEquals(_instance, this))
			{
				_instance = null;
			}
		}

		#endregion

		#region Private Methods

		private void InitOnce()
		{
			if (_isInit)
			{
				return;
			}
			_isInit = true;
			Init();
		}

		private static bool IsAlive(Object obj)
		{
			return obj != null;
		}

		#endregion
	}
}
