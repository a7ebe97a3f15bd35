/*
 * Controls wheel animations by type; IsPlaying without an argument checks any animation, with one
 * checks that type.
 */
using UnityEngine;

public interface IWheelAnimationManager
{
	void ShowWheelAnimation(WheelAnimationType wheelAnimationType);
	void HideWheelAnimation(WheelAnimationType wheelAnimationType);
	bool IsPlaying();//any
	float GetAnimationLength( WheelAnimationType wheelAnimationType );
	bool IsPlaying(WheelAnimationType wheelAnimationType);//specific an check
}
