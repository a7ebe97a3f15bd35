/*
 * Intro island item that can be damaged, rebuilt and reset. Damage plays an optional explosion and
 * shows the damaged sprite for Level; PlayBuildAnimation waits to the end of the frame, moves the
 * BuildingAnimation under this item, plays it, and half a second later shows the level 4 sprite.
 * Reset restores the undamaged sprite for Level.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using PirateKings;

public class IntroIslandItem : ItemContainerBase, IResetable {
	
	public int Level;
	
	public BuildingAnimation BuildingAnimation;
	public Vector3 BuildAnimationRotation = new Vector3(0, 180, 0);
	public ParticleSystem Explosion;
	
	void Damage() {

		if(Explosion != null)
			Explosion.Play(true);
		
		Sprite.SetSprite(GetItemName(ItemType, Level, true));
	}
	
	void PlayBuildAnimation() {
		
		BuildingAnimation.gameObject.SetActive(true);
		
		StartCoroutine(PlayEnumerator());
	}
	
	IEnumerator PlayEnumerator() {
		
		yield return new WaitForEndOfFrame();
		
		Transform buildTransform = BuildingAnimation.transform;
		// Re-parenting first lets the zero local position place the animation at this item's
		// origin.
		buildTransform.parent = transform;
		buildTransform.localPosition = Vector3.zero;
		buildTransform.localEulerAngles = BuildAnimationRotation;
		
		BuildingAnimation.Play(this, false);
		
		
		yield return new WaitForSeconds(0.5f);
		
		Sprite.SetSprite(ItemContainerBase.GetItemName(ItemType, 4, false));
	}
	
	#region IResetable

	public void Reset () {
		Sprite.SetSprite(GetItemName(ItemType, Level, false));
	}
	
	#endregion
}
