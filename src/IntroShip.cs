/*
 * Starts the ship's foam particles and animation when each is present, and rewinds the animation
 * on Reset.
 */
using UnityEngine;

using PirateKings;

public class IntroShip : MonoBehaviour, IResetable {
	
	public ParticleSystem FoamParticles;

	public void Play() {

		if(FoamParticles != null)
			FoamParticles.Play(true);

		if(GetComponent<Animation>() != null)
			GetComponent<Animation>().Play();
	}
	
	#region IResetable
	
	public void Reset () {
		
		GetComponent<Animation>().Rewind();
	}
	
	#endregion
}
