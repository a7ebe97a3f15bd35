/*
 * Runs a cannon's appear, fire-effect and disappear sequence. Init caches the resting local
 * position and the child renderers, and Start deactivates the object. ShowCannon therefore has to
 * be run as a coroutine to bring it back. ShowCannon and HideCannon both assign the MoveTween's
 * single completion callback, so the most recent call decides whether the show notification or the
 * hide cleanup runs. Hiding sinks the cannon, then snaps it back to the cached start so the next
 * rise begins from the same base.
 */
using System.Collections;
using UnityEngine;
using MideRel;

[RequireComponent(typeof(MoveTween))]
public class CannonAnimations : JellySingleton<CannonAnimations, CannonAnimations>
{
	private const string SHOW_ANIMATION = "Cannon Rise";
	private const string BALL_ANIMATION = "Ball Movement";
	private const string FIRE_ANIMATION = "Fire";

	public GameObject CannonBall;
	public Transform CannonShootPosition;
	public System.Action OnShowComplete;
	public GameObject CannonBang;
	public ParticleSystem CannonSpark;

	public Vector3 ShowAddition = new Vector3(0, 1.5f, 0);
	public float ShowTime = 1.0f;
	public float CannonBallFlyTime = 1.5f;
	public float CannonBallCurveHeight = 20f;

	private MoveTween _moveTween;
	private Vector3 _startPos;
	private Renderer[] _renderers;

	public override void Init()
    {
		// Read in Init, before Start deactivates the object, so it is the position every hide
		// returns to.
		_startPos = transform.localPosition;

		_renderers = GetComponentsInChildren<Renderer> ();
	}

	private void Start()
    {
		_moveTween = GetComponent<MoveTween>();

		gameObject.SetActive(false);
	}

	public IEnumerator ShowCannon()
    {
		gameObject.SetActive(true);

		foreach (Renderer rend in _renderers) 
        {
			rend.enabled = true;
		}

		// The show handler only forwards to OnShowComplete, so listeners learn when the rise tween
		// has finished, not the clip.
		_moveTween.OnTweenComplete = OnShowTweenComplete;
        _moveTween.Play(transform.localPosition + ShowAddition, ShowTime);

		// The rise clip starts 0.15 s after the tween. Stop first cancels whatever clip is still
		// playing, such as the ball movement.
		yield return new WaitForSeconds(0.15f);

		GetComponent<Animation>().Stop();
		GetComponent<Animation>().Play(SHOW_ANIMATION);
	}

	public IEnumerator ShowCannonSpark()
	{
		CannonSpark.Play (true);

		AudioManager.SoundFXType startLoopType = AudioManager.SoundFXType.AttackSparksStart;

		JellySingleton<AudioManager>.Instance.PlayFX(startLoopType, false, 1);

		// Waits the length of the start sound before switching to the looping sound.
		yield return new WaitForSeconds(JellySingleton<AudioManager>.Instance.GetFXLength(startLoopType));

		JellySingleton<AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackSparkLoop, true, 1);
	}
	
	public void HideCannonSpark()
	{
		CannonSpark.Stop (true);
	}

	public void ShowCannonBang()
	{
		CannonBang.SetActive (true);
	}

	public void PlayCannonLoad()
    {
		GetComponent<Animation>().Stop();
		GetComponent<Animation>().Play(BALL_ANIMATION);
	}
	
	public void ResetCannonBall()
    {
		// Removes any iTween still driving the ball in the same frame, so it cannot move the ball
		// after it is reset to the origin.
		DestroyImmediate (CannonBall.GetComponent<iTween> ());
		CannonBall.transform.localPosition = Vector3.zero;
		CannonBall.SetActive(false);
	}

	public void HideCannon()
    {
		_moveTween.OnTweenComplete = OnHideTweenComplete;
        // Sinks three times the rise offset. With ShowAddition (0, 1.5, 0) the cannon moves 4.5
        // units down from where it is.
        _moveTween.Play(transform.localPosition - ShowAddition * 3, ShowTime);
	}

	private void OnHideTweenComplete()
    {
		// Renderers are turned off before the position reset, so the jump back to _startPos is not
		// seen.
		foreach (Renderer rend in _renderers) 
        {
			rend.enabled = false;
		}

		transform.localPosition = _startPos;

		// Deactivation waits one fixed time step instead of happening inside the tween callback.
		Invoke (Disable, Time.fixedDeltaTime);
	}

	private void Disable()
	{
		CannonBang.SetActive (false);
		gameObject.SetActive (false);
	}

	private void OnShowTweenComplete()
    {
		if(OnShowComplete != null) 
        {
			OnShowComplete();
		}
	}
}
