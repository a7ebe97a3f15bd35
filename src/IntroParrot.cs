/*
 * Plays and rewinds the parrot's Animation for the intro, and plays feather particles when
 * EmittFeatherParticles is called.
 */
using UnityEngine;

public class IntroParrot: MonoBehaviour, IResetable {
	
		
	
	public ParticleSystem FeatherParticles;
	
	void EmittFeatherParticles() {
		FeatherParticles.Play(true);
	}
		
	#region IResetable implementation
	
	public void Play () {
		// Play tolerates a missing Animation, but Reset does not check.
		if(GetComponent<Animation>() != null)
			GetComponent<Animation>().Play();
	}
	
	public void Reset ()
	{
		GetComponent<Animation>().Rewind();
	}
	
	#endregion
}
