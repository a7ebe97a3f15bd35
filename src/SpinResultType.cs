/// <summary>
/// Byte-backed spin outcomes; NONE is 100, outside the 0 to 9 results.
/// </summary>
public enum SpinResultType : byte {
	NONE = 100,
	Gold1000 = 0,
	Gold5000 = 1,
	Gold10000 = 2,
	Gold25000 = 3,
	Gold50000 = 4,
	Gold100000 = 5,
	Steal = 6,
	Attack = 7,
	NewSpins = 8,
	Shield = 9
}
