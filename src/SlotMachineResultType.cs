using UnityEngine;

public enum SlotMachineResultType {
	/// <summary>
	/// This is 1000 spins
	/// </summary>
	Win1 = 0,
	/// <summary>
	/// This is 5000 spins
	/// </summary>
	Win2 = 1,
	/// <summary>
	/// This is 10000 spins
	/// </summary>
	Win3 = 2,
	/// <summary>
	/// This is 25000 spins
	/// </summary>
	Win4 = 3,
	/// <summary>
	/// This is 50000 spins
	/// </summary>
	Win5 = 4,
	/// <summary>
	/// This is 500000 spins
	/// </summary>
	Win6 = 5,
	/// <summary>
	/// This is 5% from attack on random pirate with 1k+ gold
	/// </summary>
	Win7 = 6,
	/// <summary>
	/// This is 5% from steal on random pirate with 1k+ gold
	/// </summary>
	Win8 = 7,
	/// <summary>
	/// None is 100, well away from the win values 0 to 7, so new wins can be added below it.
	/// </summary>
	None = 100
}
