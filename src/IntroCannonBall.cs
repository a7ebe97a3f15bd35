/*
 * Plays the cannonball's animation, waits for the clip's length, hides its renderer and fires
 * ImpactEffect; on a hit with a target set, TargetItem's sprite is set to string.Empty. Reset only
 * rewinds the animation.
 */
using System.Collections.Generic;

using UnityEngine;

public class IntroCannonBall : MonoBehaviour, IResetable {
	
	const string DAMAGED_ITEM_TEXTURE					= "";
	
	public tk2dSprite		TargetItem;
	public ParticleSystem	ImpactEffect;
	
	public System.Collections.IEnumerator Shoot(bool hitTarget) {
		
		GetComponent<Animation>().Play();
		
		yield return new WaitForSeconds(GetComponent<Animation>().clip.length);
		
		GetComponent<Renderer>().enabled = false;
		
		ImpactEffect.Play(true);		
		
		if(hitTarget && TargetItem != null)
			TargetItem.SetSprite(string.Empty);
	}
	
	public void Reset ()
	{
		GetComponent<Animation>().Rewind();
	}
}
