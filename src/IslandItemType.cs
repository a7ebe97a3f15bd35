using UnityEngine;

public enum IslandItemType
{
    /// <summary>
    /// Should be 0 cause this is the initial item
    /// </summary>
	Artifacts = 0,
	/// <summary>
	/// Explicit values through 4; new item types should continue from 5.
	/// </summary>
	Nature = 1,
	Ships = 2,
	Building = 3,
	Animals = 4
}
