/*
 * Declares a single parameterless Reset method for implementers.
 */
using UnityEngine;

public interface IResetable
{
	void Reset();
}
