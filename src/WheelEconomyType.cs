/*
 * Lists wheel economy kinds, with Cash as zero and so the default.
 */
using UnityEngine;

public enum WheelEconomyType
{
	Cash,
	Attack,
	Steal,
	Spins,
    Shield
}
