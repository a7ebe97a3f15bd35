using UnityEngine;

public enum WheelIconType
{
	/// <summary>
	/// Should be 1 cause it's the default tweens value from the wheel bar
	/// </summary>
	Skull = 1,
	/// <summary>
	/// No member is 0, so a default-initialized value names no icon.
	/// </summary>
	Diamond = 2,
	Coin = 3,
	Hook = 4,
	Compass = 5
}
