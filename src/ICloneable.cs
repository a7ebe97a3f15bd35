/*
 * Declares a generic Clone that returns the type argument T.
 */
using UnityEngine;

public interface ICloneable<T>
{
	T Clone();
}
