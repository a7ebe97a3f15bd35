/*
 * Numbers promotion reward kinds explicitly: cash zero, spins one.
 */
using UnityEngine;

public enum PromoType {
	Cash = 0,
	Spins = 1
}
