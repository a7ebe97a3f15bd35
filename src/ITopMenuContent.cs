/*
 * Declares Show as an enumerator for coroutine use, with plain Hide and Reset.
 */
using UnityEngine;
using System.Collections;

public interface ITopMenuContent
{
	 IEnumerator Show();
	void Hide();
	void Reset();
}
