/*
 * Flies a star from a start point to a stored target along an AnimationCurve, then hides it and
 * credits it to the GUI and tutorial. For a non-GUI star, Play credits the star at once when the
 * island view is not current or the island shop panel is open. GUI stars start at zero scale and
 * grow over GUIDelay, which also delays the flight and a sound. ValueToTween drives progress 0..1
 * through UpdatePos and ends in StarReachedEnd.
 */
using UnityEngine;


public class FlyingStar : MonoBehaviour
{
    public AnimationCurve TweenEffect;

    public float TweenTime = 1;

    public float GUIDelay = 0.7f;

    public Easing.EaseType GUIScaleEase = Easing.EaseType.EaseInExpo;


    private float _distance;
    private Vector3 _finalPos;
    private bool _isPlayingAnimation;
    private Vector3 _startPos;
    private ValueToTween _valueTween;
    private ScaleTween _scaleTween;

    private void Awake()
    {
        _scaleTween = gameObject.AddComponent<ScaleTween>();
        _valueTween = GetComponent<ValueToTween>();
        // Plain assignment replaces any handlers already set on the tween.
        _valueTween.OnValueChanged = UpdatePos;
        _valueTween.OnTweenComplete = StarReachedEnd;
    }

    public void StarReachedEnd()
    {
        _isPlayingAnimation = false;
        gameObject.SetActive(false);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.StarWonPS.Play();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateStars();
        TutorialManager.Instance.OnStarCollected();
    }

    public void UpdateFinalPos(Vector3 finalPos)
    {
        _finalPos = finalPos;
        gameObject.SetActive(false);
    }

    private void UpdatePos(float currentValue)
    {
        var valueChange = TweenEffect.Evaluate(currentValue);
        // Curve output is a fraction of the full distance; a value of 0.5 over 10 units puts the
        // star 5 units along, and MoveTowards stops at the target for values above 1.
        transform.position = Vector3.MoveTowards(_startPos, _finalPos,
                                                 valueChange * _distance);
    }

    public void Play(Vector3 starStartPos, bool isGuiStar = false)
    {
        if (!isGuiStar)
        {
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState
                != TransitionManager.TransitionState.MyIslandView ||
                JellySingletonHolder<IslandShop, IslandShop>.Instance.DraggbleUI.IsOpen)
            {
                StarReachedEnd();
                return;
            }
        }

        if (_isPlayingAnimation)
        {
            // A star still in flight is credited before the new flight starts.
            StarReachedEnd();
        }

        _isPlayingAnimation = true;

        gameObject.SetActive(true);

        if (!isGuiStar)
        {
            // World stars take the target's z, so the path lies in one plane.
            starStartPos.z = _finalPos.z;
        }
        else
        {
            var tmpStarScale = transform.localScale;
            // Shrinks to zero, then the scale tween grows the star back to its previous scale over
            // GUIDelay.
            transform.localScale = Vector3.zero;
            _scaleTween.Play(tmpStarScale, GUIDelay, GUIScaleEase, 0f, true);
            Invoke("PlayStarGainedSound", GUIDelay);
        }

        _startPos = transform.position = starStartPos;
        _distance = (Vector3.Magnitude(_startPos - _finalPos));

        _valueTween.Play(0, 1, TweenTime, delay: isGuiStar ? GUIDelay : 0);
    }

    private void PlayStarGainedSound() {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StarGain);
    }
}
