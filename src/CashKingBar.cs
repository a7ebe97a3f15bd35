/*
 * Shows the current cash king's name, cash and avatar in a bar. When player state changes to a new
 * king or amount, the bar slides out by HiddenPosition, swaps in the new data, bounces back to its
 * start and plays particles. _isAnimating prevents overlapping swaps. ShowParticles and
 * HideParticles separately move the avatar and run the steal particle effect.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class CashKingBar : JellySingleton<CashKingBar, CashKingBar>
{
    public exSpriteFont Name;
    public exSpriteFont Cash;
    public PlayerAvatar Avatar;
    public Vector3 HiddenPosition;

    private Vector3 _initialPosition;
    private MoveTween _moveTween;
    private SimplePlayer _currentCK;
    private int _currentCash;
    public Vector3 AvatarTargetPosition = new Vector3(2.35f, 10.5f, 0.7f);
    public VectorTweenData ShowCashKingTweenData;
    public VectorTweenData HideCashKingTweenData;
    private MoveTween _avatarMoveTween;
    private Vector3 _initialAvatarPosition;
    public ParticleSystem CashKingChangeParticles;
    public ParticleSystem StealParticles;
    private bool _isAnimating = false;

    private void Start()
    {
        if (!(JellySingletonHolder<GameManager, GameManager>.Instance.IsInit))
            return;

        // The show tween's target is the starting local position, so each swap returns the bar to
        // where it began; both tweens use a 0.35-second OutBounce.
        _initialPosition = ShowCashKingTweenData.Target = transform.localPosition;
        ShowCashKingTweenData.EaseType = HideCashKingTweenData.EaseType = Easing.EaseType.OutBounce;
        ShowCashKingTweenData.Time = HideCashKingTweenData.Time = 0.35f;

        _moveTween = GetComponent<MoveTween>();
        _avatarMoveTween = Avatar.GetComponent<MoveTween>();
        _initialAvatarPosition = Avatar.transform.localPosition;
        // Raising the crown material's render queue by 1000 draws it after materials in lower
        // queues.
        Avatar.Crown.GetComponent<Renderer>().material.renderQueue += 1000;
        StealParticles.gameObject.SetActive(false);

        SetPlayer(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage);

        JellySingletonHolder<ICKMClient, CKMClient>.Instance.OnPlayerStateChanged += OnPlayerStateChanged;
    }

    private void OnPlayerStateChanged(Player player)
    {
        ChangeCashKing();
    }

    public void ChangeCashKing(bool testAnimation = false)
    {
        // The change is skipped when the object is gone or inactive, a swap is running, data is
        // missing, the wheel is not shown, or the king and cash are unchanged; testAnimation
        // forces the swap anyway.
        if (!gameObject
            || !this
            || !gameObject.activeSelf
            || _isAnimating
            || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit
            || JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage == null
            || JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.CashKing == null
            || _moveTween == null
            || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel
            || (_currentCK != null
                && _currentCK.Name == JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.CashKing.Name
                && _currentCash == JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.CashKingCash)) 
        {
            if (!testAnimation)
                return;
        }

        var player = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage;
        _currentCK = player.CashKing;
        _currentCash = player.CashKingCash;

        _isAnimating = true;
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.CashKingBarChange);

        // Added with += here but replaced with = in OnHidCashKing, so the hide callback runs once
        // and the show callback takes its place.
        _moveTween.OnTweenComplete += OnHidCashKing;
        // The hide target is an offset from the current position: at (0, 5, 0) with HiddenPosition
        // (0, 2, 0), the bar moves to (0, 7, 0).
        HideCashKingTweenData.Target = transform.localPosition + HiddenPosition;
        _moveTween.Play(HideCashKingTweenData);
    }

    private void OnHidCashKing()
    {
        // Reads the newest player image again, so data that changed during the hide tween is
        // shown.
        SetPlayer(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage);
        _moveTween.OnTweenComplete = OnChangedCashKing;
        _moveTween.Play(ShowCashKingTweenData);
    }

    private void OnChangedCashKing()
    {
        _isAnimating = false;
        _moveTween.OnTweenComplete = null;
        CashKingChangeParticles.Play();
    }

    private void SetPlayer(Player player)
    {
        if (gameObject == null)
            return; // sometimes called after the app destroyed

        if (!(JellySingletonHolder<GameManager, GameManager>.Instance.IsInit))
            return;

        if (player != null && player.CashKing != null)
        {
            // A missing name shows as "???". Cash is formatted with group separators and no
            // decimals, so 1234567 becomes "1,234,567" in an English culture.
            string name = player.CashKing.Name == null ? "???" : player.CashKing.Name;
            _currentCK = player.CashKing;
            _currentCash = player.CashKingCash;
            Name.text = name;
            Cash.text = player.CashKingCash.ToString("N0");
            Name.Commit();
            Cash.Commit();
            Avatar.SetProfile(player.CashKing, true, true, true);
        }
    }

    public IEnumerator ShowParticles(float delay)
    {
        // Stops any run in progress and clears existing particles so each call starts fresh, then
        // nudges the avatar to AvatarTargetPosition over 0.1 seconds before the delayed sound and
        // burst.
        if (StealParticles.isPlaying || StealParticles.isPaused)
        {
            StealParticles.Stop(true);
        }

        StealParticles.SetParticles(JellySingletonHolder<GameManager, GameManager>.Instance.EmptyParticles, 0);
        _avatarMoveTween.Play(AvatarTargetPosition, 0.1f, Easing.EaseType.OutQuad, 0, true);

        StealParticles.gameObject.SetActive(true);
        yield return new WaitForSeconds(delay);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealBadgeEffect);
        StealParticles.Play();
    }

    public void HideParticles()
    {
        StealParticles.Stop(true);
        StealParticles.gameObject.SetActive(false);

        // The avatar is put back directly, without a tween.
        Avatar.transform.localPosition = _initialAvatarPosition;
    }

    public override void Init() { }
}
