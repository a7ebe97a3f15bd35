/*
 * Numbers attack outcomes explicitly: shield, damaged item and destroyed item.
 */
using UnityEngine;

public enum AttackResult
{
	Shield = 0,
	DamagedItem = 1,
	DestroyedItem = 2
}
