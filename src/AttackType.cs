/*
 * Numbers attack target kinds explicitly: random, friend and revenge.
 */
using UnityEngine;

public enum AttackType {
	Random = 0,
	Friend = 1,
	Revenge = 2
}
