using System;
using UnityEngine;

namespace PirateKings.Input {

	/// <summary>
	/// Controls which input reaches the game (world, GUI, both or none), which objects stay
	/// touchable while a modal is up, and reports swipes and mode changes.
	/// </summary>
	public interface IInputManager {

		/// <summary>
		/// A swipe: its direction and where it started, as fractions of the screen width and height.
		/// </summary>
		event Action<SwipeDirection, float, float> OnSwipe;

		/// <summary>
		/// The input mode changed.
		/// </summary>
		event Action<InputMode> OnInputChange;

		/// <summary>
		/// A modal was set (true) or cleared (false).
		/// </summary>
		event Action<bool> OnModalChange;

		/// <summary>
		/// Sets the input mode. While a lock is on, only a call that sets a lock changes the mode.
		/// </summary>
		void SetInputMode(InputMode inputMode, bool enableLock = false);

		void ClearInputLock();

		/// <summary>
		/// Only these objects take touches until the modal is cleared.
		/// </summary>
		void SetModal(params GameObject[] gameObjects);

		/// <summary>
		/// As SetModal, with the objects' children included.
		/// </summary>
		void SetRecursiveModal(params GameObject[] modal);

		void AddToModal(GameObject gameObject);

		void ClearModal();
	}
}
