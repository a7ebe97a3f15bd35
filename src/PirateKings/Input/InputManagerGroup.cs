/*
 * Combines several input managers into one event source: swipe, input-mode and modal events from
 * each added manager are re-raised by the group's own events. Every mode and modal method of the
 * interface throws NotImplementedException. The group therefore only forwards events upward and
 * cannot pass commands down to its members.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Input {

	public class InputManagerGroup : IInputManager {
		private List<IInputManager> _inputManagers;

		public InputManagerGroup() {
			_inputManagers = new List<IInputManager>();
		}

		public bool Contains(IInputManager inputManager) {
			return _inputManagers.Contains(inputManager);
		}

		/// <summary>
		/// Duplicates are not checked. Adding the same manager twice subscribes twice, so its
		/// events are forwarded twice. One removal then takes out one list entry and one
		/// subscription of each handler.
		/// </summary>
		public void AddInputManager(IInputManager inputManager) {
			inputManager.OnSwipe += OnSwipeCallback;
			inputManager.OnInputChange += OnInputChangeCallback;
			inputManager.OnModalChange += OnModalChangeCallback;
			_inputManagers.Add(inputManager);
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException for a manager that was never added. The list entry is
		/// removed before the handlers are unsubscribed.
		/// </summary>
		public void RemoveInputManage(IInputManager inputManager) {
			if(!Contains(inputManager))
				throw new ArgumentOutOfRangeException("Input manager is not managed by this InputManagerGroup");
			_inputManagers.Remove(inputManager);
			inputManager.OnSwipe -= OnSwipeCallback;
			inputManager.OnInputChange -= OnInputChangeCallback;
			inputManager.OnModalChange -= OnModalChangeCallback;
		}



		public event Action<SwipeDirection, float, float> OnSwipe;
		private void OnSwipeCallback(SwipeDirection direction, float xScreenPercent, float yScreenPercent) {
			OnSwipe.SafeInvoke(direction, xScreenPercent, yScreenPercent);
		}

		public event Action<InputMode> OnInputChange;
		private void OnInputChangeCallback(InputMode mode) {
			OnInputChange.SafeInvoke(mode);
		}

		public event Action<bool> OnModalChange;
		private void OnModalChangeCallback(bool isOnModal) {
			OnModalChange.SafeInvoke(isOnModal);
		}

		public void SetInputMode(InputMode inputMode, bool enableLock) {
			throw new NotImplementedException();
		}

		public void ClearInputLock() {
			throw new NotImplementedException();
		}

		public void SetModal(params GameObject[] gameObjects) {
			throw new NotImplementedException();
		}

		public void SetRecursiveModal(params GameObject[] modal) {
			throw new NotImplementedException();
		}

		public void AddToModal(GameObject gameObject) {
			throw new NotImplementedException();
		}

		public void ClearModal() {
			throw new NotImplementedException();
		}
	}
}
