/*
 * Holds Unity layer numbers as constants, all at 8 or above, the user-defined range.
 */
using UnityEngine;

public static class Layers
{
	public const int Coin = 8;
    public const int CoinHole = 9;
	public const int BlankScreen = 10;
	public const int Ground = 15;
	public const int GoldFill = 16;
}
