using UnityEngine;

/// <summary>
/// Stars should be stored in a bit array. Each bit is a star and we can calculate how many stars under the item
/// for example if the first two bits (1+2) are 1. These two stars have been completed
/// </summary>
[System.Flags]
public enum HiddenStarsType
{        
	None = 0,        
	Star1 = 1,        
	Star2 = 2,        
	Star3 = 4,        
	Star4 = 8,        
	/// <summary>
	/// 0x10 is 16 and 0x20 is 32; each star keeps its own bit.
	/// </summary>
	Star5 = 0x10,        
	Star6 = 0x20    
}
