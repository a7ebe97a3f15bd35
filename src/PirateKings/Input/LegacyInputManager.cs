/*
 * Polls the mouse each frame to send touch and release messages and to detect swipes, within
 * limits set by an input mode and an optional modal list. On press it raycasts the GUI camera
 * first, and the main camera only if the GUI hit nothing. It sends "OnTouch" to a hit object that
 * passes the modal filter. On release it sends "OnRelease" only if the pointer is still over that
 * same object. A press not handled as a click, quick and long enough while no modal is set,
 * becomes a swipe in one of four directions. Frames are skipped while input is disabled, during a
 * transition, or during a web service call.
 */
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Input {

	public class LegacyInputManager : JellySingleton<LegacyInputManager, LegacyInputManager>, IInputManager {
		public LayerMask TouchLayers;

		/// <summary>
		/// Measured against mouse positions, which are in screen pixels.
		/// </summary>
		public float MinSwipeMagnitude = 180f;
		public float SwipeMaxTime = 0.5f;
		/// <summary>
		/// A cosine threshold: 0.85 allows about 31.8 degrees either side of an axis.
		/// </summary>
		public float SwipeMinDotProduct = 0.85f;

		private Vector3 _click;
		private float _clickTime;

		private GameObject _clickedObject;
		private GameObject[] _modalObjects;

		/// <summary>
		/// Set when the same modal array is applied again, or when an added object is already
		/// modal. The next handled release then clears the modal.
		/// </summary>
		private bool _multiClick;

		private bool _guiInputEnabled = true;
		private bool _inputEnabled = true;
		private bool _worldInputEnabled = true;
		/// <summary>
		/// While set, SetInputMode calls that do not pass the lock flag are ignored.
		/// </summary>
		private bool _lockEnabled;
		private bool _timeSpeedEnabled;

		#region IInputManager
		public event Action<SwipeDirection, float, float> OnSwipe;
		public event Action<InputMode> OnInputChange;
		public event Action<bool> OnModalChange;

		public InputMode CurrentInputMode { get; private set; }

		public bool LockEnabled {
			get { return _lockEnabled; }
		}

		public void ClearInputLock() {
			_lockEnabled = false;
		}

		/// <summary>
		/// A call with LockEnabled true always applies and keeps the lock. A call with false
		/// applies only when unlocked. An unknown mode throws after the lock and CurrentInputMode
		/// have already changed.
		/// </summary>
		public void SetInputMode(InputMode toSet, bool LockEnabled = false) {
			if (_lockEnabled && !LockEnabled)
				return;
			_lockEnabled = LockEnabled;
			CurrentInputMode = toSet;
			switch (toSet) {
			case InputMode.None: // Disables all input
				_inputEnabled = false;
				_guiInputEnabled = false;
				_worldInputEnabled = false;
				break;
			case InputMode.GuiOnly: // Enables only gui input
				_inputEnabled = true;
				_guiInputEnabled = true;
				_worldInputEnabled = false;
				break;
			case InputMode.GameWorldOnly: // Enables only in game input
				_inputEnabled = true;
				_guiInputEnabled = false;
				_worldInputEnabled = true;
				break;
			case InputMode.All: // Allows world and gui input
				_inputEnabled = true;
				_guiInputEnabled = true;
				_worldInputEnabled = true;
				break;
			default:
				throw new ArgumentOutOfRangeException("toSet");
			}
			if (OnInputChange != null) OnInputChange(toSet);
		}

		/// <summary>
		/// Collects the object of every BoxCollider under each root, inactive ones included. If
		/// none are found, SetModal gets an empty array and leaves the current modal unchanged.
		/// </summary>
		public void SetRecursiveModal(params GameObject[] modal) {
			if(modal == null || modal.Length == 0) return;

			List<GameObject> ModalExpanded = new List<GameObject>();

			foreach(GameObject gameObject in modal) {
				BoxCollider[] colliders = gameObject.GetComponentsInChildren<BoxCollider>(true);
				foreach (BoxCollider boxCollider in colliders) {
					ModalExpanded.Add(boxCollider.gameObject);
				}
			}

			SetModal(ModalExpanded.ToArray());
		}

		public void SetModal(params GameObject[] modal) {
			if (modal == null || modal.Length == 0) return;

			// This is a reference comparison of arrays, not of contents. Params creates a new
			// array on each call, so it matches only when the caller passes back the stored array
			// itself.
			if (_modalObjects == modal) {
				_multiClick = true;
			} else {
				_multiClick = false;
				_modalObjects = modal;
			}

			if (OnModalChange != null) OnModalChange(true);
		}

		public void AddToModal(GameObject newObject) {
			if (newObject == null) return;

			// With no modal set, IsModalObject returns true. Nothing is appended then, yet
			// OnModalChange(true) still fires.
			_multiClick = IsModalObject(newObject);
			if (!_multiClick) {
				GameObject[] replacement = new GameObject[_modalObjects.Length + 1];
				_modalObjects.CopyTo(replacement, 0);
				replacement[replacement.Length - 1] = newObject;
				_modalObjects = replacement;
			}

			if (OnModalChange != null) OnModalChange(true);
		}

		public void ClearModal() {
			_modalObjects = null;

			if (OnModalChange != null) OnModalChange(false);
		}
		#endregion

		private void Update() {
			if (_timeSpeedEnabled) {
				if (UnityEngine.Input.GetMouseButtonDown(0))
					Time.timeScale = 1.5f;
				else if (UnityEngine.Input.GetMouseButtonUp(0))
					Time.timeScale = 1f;
			}

			if (!_inputEnabled || TransitionManager.Instance.IsTransitioning || JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsCallingWebService) return;

			if (UnityEngine.Input.GetMouseButtonDown(0)) {
				GameObject newClickedObject = null;
				if (_guiInputEnabled) {
					// The press raycast is limited to TouchLayers. The release raycasts below use
					// no layer mask.
					newClickedObject = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>(), (int)TouchLayers);
					if (newClickedObject != null && IsModalObject(newClickedObject)) {
						_clickedObject = newClickedObject;
						newClickedObject.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
					}
				}

				// The world is tried only when GUI input is off or the GUI raycast hit nothing.
				if (_worldInputEnabled && newClickedObject == null) {
					newClickedObject = MouseHelper.GetMouseRaycastHitGameObject(Camera.main, (int)TouchLayers);
					if (newClickedObject != null && IsModalObject(newClickedObject)) {
						_clickedObject = newClickedObject;
						newClickedObject.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
					}
				}
				// Time and position are recorded on every press, even when nothing was hit, so
				// swipe detection works on empty space.
				_clickTime = Time.time;
				_click = UnityEngine.Input.mousePosition;
			}
			else if (UnityEngine.Input.GetMouseButtonUp(0)) {
				bool clickHandled = false;

				if (_clickedObject != null) {
					// Gui objects take priority over the in game world
					GameObject mouseClickObject = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>());
					// Release counts as a click only on the exact object that received OnTouch,
					// looked up on the GUI camera first and then the main camera.
					if (mouseClickObject != null && _clickedObject == mouseClickObject) {
						if (_multiClick) ClearModal();
						clickHandled = true;
						mouseClickObject.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
					} else {
						// If nothing in the gui was clicked and we are still on the same object, process the in game world
						mouseClickObject = MouseHelper.GetMouseRaycastHitGameObject(Camera.main);
						if (mouseClickObject != null && _clickedObject == mouseClickObject) {
							if (_multiClick) ClearModal();
							clickHandled = true;
							mouseClickObject.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
						}
					}
				}

				if (_inputEnabled && _worldInputEnabled
					&& !clickHandled
					&& _modalObjects == null
					&& Time.time - _clickTime <= SwipeMaxTime) {
					Vector3 deltaClick = UnityEngine.Input.mousePosition - _click;
					// Clears the pressed object before returning, because the early return skips
					// the reset at the end of the block.
					if (deltaClick.magnitude < MinSwipeMagnitude) { _clickedObject = null; return; }
					// Position is taken from the press, not the release. A press at x=540 on a
					// 1080-pixel-wide screen gives 0.5.
					float xPercent = _click.x / Screen.width;
					float yPercent = _click.y / Screen.height;
					deltaClick.Normalize();
					// Vertical is tested first. A normalized delta of (0.3, 0.95) has an up dot of
					// about 0.95 and swipes Up. A 45-degree drag gives about 0.707 on both axes,
					// so no swipe is raised.
					float dot = Vector3.Dot(Vector3.up, deltaClick);
					if (dot >= SwipeMinDotProduct) {
						RaiseSwipeEvent(SwipeDirection.Up, xPercent, yPercent);
					} else if (dot <= -SwipeMinDotProduct) {
						RaiseSwipeEvent(SwipeDirection.Down, xPercent, yPercent);
					} else {
						dot = Vector3.Dot(Vector3.right, deltaClick);
						if (dot >= SwipeMinDotProduct) {
							RaiseSwipeEvent(SwipeDirection.Right, xPercent, yPercent);
						} else if (dot <= -SwipeMinDotProduct) {
							RaiseSwipeEvent(SwipeDirection.Left, xPercent, yPercent);
						}
					}
				}
				_clickedObject = null;
			}
		}

		private bool IsModalObject(GameObject toCheck) {
			// A null modal list means every object passes.
			if (_modalObjects == null) return true;
			foreach (GameObject modalObject in _modalObjects) {
				if (modalObject == toCheck) return true;
			}
			return false;
		}

		private void RaiseSwipeEvent(SwipeDirection direction, float xPercent, float yPercent) {
			if (OnSwipe != null) OnSwipe(direction, xPercent, yPercent);
		}

		public override void Init () {}

		/// <summary>
		/// Drops all subscribers so this destroyed singleton keeps no references to listeners.
		/// </summary>
		protected override void OnDestroy() {
			base.OnDestroy();
			OnModalChange = null;
			OnSwipe = null;
			OnInputChange = null;
		}
	}
}
