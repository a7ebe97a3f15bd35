/*
 * Shows the collector's gold percentage as a pile that scales with fill, and plays a coin stream
 * when gold is claimed. Once the game manager is initialised, Start picks a random pile rotation
 * and routes the collector's percentage events and this object's ValueToTween through
 * OnUpdateGoldPercentage. A successful claim plays coin particles for a time set by the claimed
 * share of capacity and refreshes the cash display after one particle lifetime. Show and Hide play
 * named animation clips and call an optional callback after the clip's length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Easing;

[RequireComponent(typeof(ValueToTween))]
public class GoldBucket : JellySingleton<GoldBucket, GoldBucket>
{
    public Transform GoldFill;
    public Transform GoldPileTopPosition;
    public Transform GoldPileTop;
    public GameObject Bucket;

    public ParticleSystem CoinFlow;

    public List<float> PileRotation = new List<float>();

    public float PileMaxHeight = 1.0f;

    private const string SHOW_ANIMATION = "Bucket Show";
    private const string HIDE_ANIMATION = "Bucket Hide";

    private float _currentGoldPercentage;
    private ValueToTween _valueTween;

    public float ClaimParticlesMaxTime = 1.0f;
    /// <summary>
    /// Min is the duration for an empty claim and Max the duration for a full one: with the
    /// defaults, Lerp(2, 1, t) gives 2 s at t = 0 and 1 s at t = 1.
    /// </summary>
    public float ClaimParticlesMinTime = 2.0f;

    private void Start()
    {
        if (!GameManager.Instance.IsInit) return;

        if (PileRotation != null && PileRotation.Count > 0)
        {
            Vector3 rotation = GoldPileTop.localEulerAngles;
            rotation.y = PileRotation[Random.Range(0, PileRotation.Count)];
            GoldPileTop.localEulerAngles = rotation;
        }
        
        _valueTween = GetComponent<ValueToTween>();
        _valueTween.OnValueChanged += OnUpdateGoldPercentage;
        IslandCashCollector.Instance.UpdateGoldPercentage += OnUpdateGoldPercentage;
        OnUpdateGoldPercentage(IslandCashCollector.Instance.GoldPercentage);

        IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimGoldSuccess;
    }

    private void OnClaimGoldSuccess(int amount)
    {
        // The float cast avoids integer division: claiming 500 of a 1000 capacity gives 0.5, so
        // the stream lasts 1.5 s with the defaults, and Lerp clamps ratios above 1.
        var timeRatio = (float) amount/IslandCashCollector.Instance.GetGoldCapacity();
        var coinDuration = Mathf.Lerp(ClaimParticlesMinTime, ClaimParticlesMaxTime, timeRatio);
        StartCoroutine(PlayCoinFlowParticle(coinDuration));
    }

    private IEnumerator PlayCoinFlowParticle(float duration)
    {
        CoinFlow.Play();
        // Both branches stop emission after duration and refresh cash after one lifetime. With a
        // lifetime of 2 and a duration of 1.5, emission stops at 1.5 s and cash updates at 2 s.
        // With a lifetime of 1, cash updates at 1 s and emission stops at 1.5 s.
        if(CoinFlow.startLifetime > duration)
        {
            yield return new WaitForSeconds(duration);
            CoinFlow.Stop();
            yield return new WaitForSeconds(CoinFlow.startLifetime - duration);
            GUIManager.Instance.UpdateCash(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Cash,true);
        }
        else
        {
            yield return new WaitForSeconds(CoinFlow.startLifetime);
            GUIManager.Instance.UpdateCash(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Cash,true);
            yield return new WaitForSeconds(duration - CoinFlow.startLifetime);
            CoinFlow.Stop();
        }
    }

    private void OnUpdateGoldPercentage(float percentage)
    {
        // Skips updates while the bucket is disabled or the collector is locked, so the last
        // height stays in place.
        if (!enabled) return;
        if (IslandCashCollector.Instance.IsLocked) return;

        _currentGoldPercentage = percentage;
        SetGoldPileHeight(percentage);
    }

    public void SetGoldPileHeight(float fillPercentage)
    {
        float height = fillPercentage * PileMaxHeight;
        // Clamped to the range 0 to PileMaxHeight: with a max of 2, an input of 0.5 gives 1 and an
        // input of 1.5 gives 2 rather than 3.
        float clampedHeight = Mathf.Clamp(height, 0, PileMaxHeight);

        var fillScale = GoldFill.localScale;
        fillScale.y = clampedHeight;
        GoldFill.localScale = fillScale;

        // The pile top is moved to the anchor's world position after the fill scale changes.
        SetPileTopPosition();
    }

    private void SetPileTopPosition()
    {
        GoldPileTop.position = GoldPileTopPosition.position;
    }

    public IEnumerator Show(System.Action callback = null)
    {
        GetComponent<Animation>().Play(SHOW_ANIMATION);

        yield return new WaitForSeconds(GetComponent<Animation>()[SHOW_ANIMATION].length);

        if (callback != null)
        {
            callback();
        }
    }

    public IEnumerator Hide(System.Action callback = null)
    {
        // Runs before the hide animation: it stops any running coin stream, refreshes the cash
        // display that stream would otherwise update, and empties the claim bar at once.
        ResetBucket();

        GetComponent<Animation>().Play(HIDE_ANIMATION);

        yield return new WaitForSeconds(GetComponent<Animation>()[HIDE_ANIMATION].length);

        if (callback != null)
        {
            callback();
        }
    }

    private void ResetBucket()
    {
        if (IslandCashCollector.Instance.IsLocked) return;

        if (CoinFlow.isPlaying)
        {
            CoinFlow.Stop();
            CoinFlow.Clear();
            GUIManager.Instance.UpdateCash(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Cash, true);
        }

        ClaimMenu.Instance.ClaimBar.TweenToZero(0);
    }

    public void TweenPilePercentage(float targetPercentage, float tweenTime, System.Action callback = null)
    {
        // The callback argument is invoked when the tween completes.
        _valueTween.OnTweenComplete = callback == null ? null : new JellyTween.TweenCompleteHandler(callback);
        // Starts from the last applied percentage, which tween steps also update; setting
        // OnTweenComplete replaces the callback of any earlier unfinished tween.
        _valueTween.Play(_currentGoldPercentage, targetPercentage, tweenTime, EaseType.easeOutQuart);
    }

    public override void Init()
    {

    }
}
