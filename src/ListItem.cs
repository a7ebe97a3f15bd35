/*
 * Fits a list row onto a Resizable3Slice, so the row's size comes from the slice's bounds and
 * changes when the slice is resized.
 */
using UnityEngine;

[RequireComponent(typeof(Resizable3Slice))]
public class ListItem : ListItemBase {
	
	#region Private Members
	private Resizable3Slice _scaler;

	#endregion

	#region Public Members
	protected BoxCollider _collider;

	public tk2dSprite MidBackground {
		get { return _scaler.MidBackground.Sprite; }}
	public tk2dSprite LeftBackground {
		get { return _scaler.LeftBackground.Sprite; }}
	public tk2dSprite RightBackground {
		get { return _scaler.RightBackground.Sprite; }}

	#endregion

	#region Public Methods
	public override void Populate(int index, object toPopulate) {
	}

	protected override void Init() {
		_scaler = GetComponent<Resizable3Slice>();
		_collider = GetComponent<BoxCollider>();
		// This cached copy serves the base GetBounds; the override below reads the scaler
		// directly.
		_bounds = _scaler.Bounds;
	}

	/// <summary>
	/// The bounds are refreshed before the collider hook runs, so subclasses can resize colliders
	/// from the new size.
	/// </summary>
	public void Resize(float value) {
		_scaler.Resize(value);
		_bounds = _scaler.Bounds;
		ResizeCollider();
	}

	protected virtual void ResizeCollider() {

	}

	/// <summary>
	/// Always reads the scaler's current bounds, initializing first in case this runs before Awake.
	/// </summary>
	protected override Bounds GetBounds {
		get {
			Initialize ();
			return _scaler.Bounds;
		}
	}

	#endregion

	#region MonoBehaviour Methods

	#endregion
}
