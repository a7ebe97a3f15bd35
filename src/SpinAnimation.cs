using System.Collections;
using UnityEngine;

public class SpinAnimation : WheelAnimation {
    public GameObject Bottle;
    public ParticleSystem SplashParticles;
    public ParticleSystem SpillParticles;
    public ParticleSystem SplatEffectParticles;

    protected override void Start() {
        Bottle.SetActive(true);
        base.Start();
    } //protected override void Start() 

    public void OnCapOff() {
        SplashParticles.Play(true);
    } //public void OnCapOff() 

    public void PlaySpillAnimation() {
        SpillParticles.Play(true);
    } //public void PlaySpillAnimation() 

    /// <summary>
    /// The bottle hides 0.2 seconds after the splat, and leftover splash particles are cleared 0.25
    /// seconds later.
    /// </summary>
    public IEnumerator HideBottle() {
        SplatEffectParticles.Play(true);
        yield return new WaitForSeconds(0.2f);
        Bottle.SetActive(false);
        // Remove splash effect after splash effect is finished
        yield return new WaitForSeconds(0.25f);
        // Setting a count of 0 removes all live splash particles.
        SplashParticles.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles, 0);
    } //public IEnumerator HideBottle() 


    private void ShowBottle() {
        Bottle.SetActive(true);
    } //private void ShowBottle() 


    private void TransitionToWheel() {
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None, null));
    } //private void TransitionToWheel() 
}
