using UnityEngine;

/// <summary>
/// This should be added to top or bottom of the scroll panel (above or below)
/// so we can catch the work after we finish scrolling and refresh the list
/// </summary>
public interface IListItemContainer
{
	void ScrollRelease();
	/// <summary>
	/// cancelVelocity defaults to true; pass false to keep it.
	/// </summary>
	void UpdateScroll( float delta, bool cancelVelocity = true );
}
