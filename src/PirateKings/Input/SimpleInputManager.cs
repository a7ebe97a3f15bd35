/*
 * Applies input modes to uGUI by switching a serialized set of GraphicRaycasters: GuiOnly and All
 * turn them on, while None and GameWorldOnly turn them off. The modal methods do nothing, and the
 * three events are never raised in this class.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Input {

	public class SimpleInputManager : MonoBehaviour, IInputManager {

		[SerializeField]
		private GraphicRaycaster[] _controlledGraphicRaycasters = null;

		public bool IsLocked { get; protected set; }

		public InputMode CurrentInputMode { get; protected set; }

		public void SetInputMode(InputMode inputMode, bool enableLock) {
			// A call without enableLock is ignored while IsLocked is true. This method itself
			// never changes IsLocked.
			if(IsLocked && !enableLock) return;
			CurrentInputMode = inputMode;
			HandleInputMode(inputMode);
		}

		public void ClearInputLock() {
			IsLocked = false;
		}

		public void SetModal(params GameObject[] gameObjects) {
		}

		public void SetRecursiveModal(params GameObject[] modal) {
		}

		public void AddToModal(GameObject gameObject) {
		}

		public void ClearModal() {}

		private void SetRaycasterEnabled(bool value) {
			foreach(var raycaster in _controlledGraphicRaycasters)
				raycaster.enabled = value;
		}

		private void HandleInputMode(InputMode inputMode) {
			switch(inputMode) {
			case InputMode.GuiOnly:
			case InputMode.All:
				SetRaycasterEnabled(true);
				break;
			case InputMode.None:
			case InputMode.GameWorldOnly:
				SetRaycasterEnabled(false);
				break;
			default:
				// Any InputMode value outside the four handled ones throws here, after
				// CurrentInputMode was already set.
				throw new ArgumentOutOfRangeException("Unknown input mode: " + inputMode);
			}
		}

		public event Action<SwipeDirection, float, float> OnSwipe;
		public event Action<InputMode> OnInputChange;
		public event Action<bool> OnModalChange;
	}
}
