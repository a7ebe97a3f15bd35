/*
 * Declares paired touch and release callbacks for touchable objects.
 */
using UnityEngine;

public interface ITouchable
{
	void OnTouch();
	
	void OnRelease();
}
