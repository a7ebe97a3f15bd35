/*
 * Plays the shield-gain sequence on the wheel: the Out clip, then a flight to the shield slot on
 * the top bar while the shield shrinks. When the flight lands, the wheel's AddedShield flag
 * decides the result. On success a sound plays. Otherwise the top-right menu bumps and shakes, and
 * the shield falls to the bottom of the screen with the Rotate clip, splashes and hides.
 * _isMoveTweenPlaying covers the flight, the fall and the splash wait, so IsPlaying stays true
 * until the whole sequence ends.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
[RequireComponent(typeof(ScaleTween))]
public class ShieldAnimation : WheelAnimation {
    public float MoveTime = 1.0f;
    public float FallTime = 1.3f;
    public Vector3 MinimizedScale;
    public Vector3 FallOffset;
    public Transform ShieldObject;
    public float zDistance = 45f;

    private const string OUT_ANIMATION = "Out";
    private const string ROTATE_ANIMATION = "Rotate";

    /// <summary>
    /// Set when a flight or fall tween starts and cleared when the shield lands on the top bar or
    /// when the splash wait ends.
    /// </summary>
    private bool _isMoveTweenPlaying;
    private MoveTween _moveTween;
    private ScaleTween _scaleTween;

    protected override void Start() {
        base.Start();
        _moveTween = GetComponent<MoveTween>();
        _scaleTween = GetComponent<ScaleTween>();
    } //protected override void Start() 

    private void OnMovedToTopBar() {
        _isMoveTweenPlaying = false;

        // A shield that was not added is shown as a failure, and it falls away instead of staying
        // in the top bar.
        if (!JellySingletonHolder<IWheel, Wheel>.Instance.AddedShield) {
            JellySingletonHolder<TopRightMenu, TopRightMenu>.Instance.Bump();
            JellySingletonHolder<TopRightMenu, TopRightMenu>.Instance.Shake();
            Fall();
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShieldGainFail);
        } else {
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShieldGainSuccess);
        }
    } //private void OnMovedToTopBar() 

    public void MoveToTopBar() {
        Vector3 targetPosition = JellySingletonHolder<GUIManager, GUIManager>.Instance.ShieldTargetPosition.position;
        // The GUI point's depth is replaced with zDistance before conversion, which sets how far
        // from the camera the world target lies.
        targetPosition.z = zDistance;
        Vector3 worldPos = CameraManager.GUIPointToWorldPoint(targetPosition);
        // The completion callback is set before Play so this tween reports to OnMovedToTopBar;
        // Fall later replaces it with StartSplash on the same tween.
        _moveTween.OnTweenComplete = OnMovedToTopBar;
        _moveTween.Play(worldPos, MoveTime, Easing.EaseType.Linear);
        _scaleTween.Play(MinimizedScale, MoveTime, Easing.EaseType.EaseInBack);
        _isMoveTweenPlaying = true;
    } //public void MoveToTopBar() 

    public void Fall() {
        // Projects the shield's current screen x and depth onto the bottom edge of the screen,
        // then forces world y to 0 and adds FallOffset.
        Vector3 targetPosition = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.WorldToScreenPoint(transform.position).x, 0, Camera.main.WorldToScreenPoint(transform.position).z));
        targetPosition.y = 0;
        targetPosition += FallOffset;
        _moveTween.OnTweenComplete = StartSplash;
        _moveTween.Play(targetPosition, FallTime, Easing.EaseType.Linear);
        GetComponent<Animation>().Play(ROTATE_ANIMATION);
        _isMoveTweenPlaying = true;
    } //public void Fall() 

    public override bool IsPlaying() {
        return base.IsPlaying() || _isMoveTweenPlaying;
    } //public override bool IsPlaying() 

    private void StartSplash() {
        StartCoroutine(Splash());
    } //private void StartSplash() 

    private IEnumerator Splash() {
        Vector3 shieldPos = ShieldObject.position;
        // The splash is placed at the shield's x and z, at a fixed height of 0.3.
        shieldPos.y = 0.3f;
        JellySingletonHolder<WaterSplash, WaterSplash>.Instance.Play(shieldPos);
        ShieldObject.gameObject.SetActive(false);
        // The animation keeps reporting as playing for the splash duration given by WaterSplash.
        yield return new WaitForSeconds(JellySingletonHolder<WaterSplash, WaterSplash>.Instance.GetSplashTime());
        _isMoveTweenPlaying = false;
    } //private IEnumerator Splash() 

    public override void ResetAnimation() {
        base.ResetAnimation();
        // Reactivates the shield object hidden by Splash, so the next play starts with it visible.
        ShieldObject.gameObject.SetActive(true);
    } //public override void ResetAnimation() 

    public override IEnumerator Play() {
        gameObject.SetActive(true);
        GetComponent<Animation>().Play(OUT_ANIMATION);
        // The flight starts only after the full length of the Out clip.
        yield return new WaitForSeconds(GetComponent<Animation>()[OUT_ANIMATION].length);
        MoveToTopBar();
    } //public override IEnumerator Play() 

    public override float GetAnimationLength() {
        // Counts only the Out clip and the flight; a failed gain's fall and splash add time beyond
        // this.
        return GetComponent<Animation>()[OUT_ANIMATION].length + MoveTime;
    } //public override float GetAnimationLength() 
}
