/*
 * Plays the assigned Dust particle system when PlayDustAnimation is called.
 */
using UnityEngine;

public class FlagAnimation : MonoBehaviour {
	
	public ParticleSystem Dust;
	
	//dust		
	void PlayDustAnimation() {
		Dust.Play();
	}
}
