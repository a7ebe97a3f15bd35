/*
 * Declares a single parameterless Init method for implementers.
 */
using UnityEngine;

public interface IInitializable
{
	void Init();
}
