/*
 * Numbers in-app purchase kinds explicitly: spins, cash and slot spins.
 */
using UnityEngine;

public enum InAppType
{
	Spins = 0,
	Cash = 1,
	SlotSpins = 2
}
