/*
 * Declares a callback that receives the new input text.
 */
using UnityEngine;

public interface ITouchKeyboardTarget
{
	void OnInputChanged(string newInput);
}
