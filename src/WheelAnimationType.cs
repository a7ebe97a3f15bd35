/*
 * Numbers wheel animation kinds explicitly: steal, spins and shield.
 */
using UnityEngine;

public enum WheelAnimationType
{
	Steal = 0,
	Spins = 1,
	Shield = 2
}
