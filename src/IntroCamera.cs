/*
 * A singleton with an empty Init, adding no behaviour of its own.
 */
using UnityEngine;

public class IntroCamera : JellySingleton<IntroCamera,IntroCamera> {
	
	#region implemented abstract members of JellySingletonBase
	
	public override void Init ()
	{
	}
	
	#endregion
}
