/*
 * Base for list rows. It gives them one lazy initialization step and size values taken from their
 * bounds, padded by the X and Y buffers.
 */
using UnityEngine;

public abstract class ListItemBase : MonoBehaviour {
	
	#region Protected Members

	protected bool						_initialized = false;
	protected Bounds					_bounds;
	#endregion

	#region Public Members

	/// <summary>
	/// Extra vertical gap added by Height and used by containers as spacing between rows.
	/// </summary>
	public float YBuffer = 10f;
	public float XBuffer;
	#endregion

	public abstract void Populate(int index, object toPopulate);
	protected abstract void Init();

	#region MonoBehaviour Methods

	protected virtual void Awake() {
		Initialize();
	}

	#endregion

	/// <summary>
	/// Guarded so Init runs once whether it is triggered by Awake or by an earlier size read.
	/// </summary>
	public void Initialize() {
		if(_initialized)
			return;
		_initialized = true;
		Init ();
	}

	/// <summary>
	/// Bounds height plus YBuffer; for example, a 40-unit row with the default buffer gives 50.
	/// </summary>
	public virtual float Height {
		get { return GetBounds.size.y + YBuffer; }
	}

	public virtual float ItemHeight {
		get { return GetBounds.size.y; }
	}

	public float Width {
		get { return GetBounds.size.x + XBuffer; }
	}

	public float ItemWidth {
		get { return GetBounds.size.x; }
	}

	/// <summary>
	/// Calls Initialize so sizes can be read from an object whose Awake has not yet run, such as a
	/// prefab.
	/// </summary>
	protected virtual Bounds GetBounds {
		get {
			Initialize();
			return _bounds;
		}
	}
}
