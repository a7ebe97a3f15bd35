/*
 * Holds tutorial scene objects and plays hand hint animations. PlayHandAnimation picks a target
 * position for each enum value and starts a click or a swipe coroutine. Both put the hand's
 * fingertip on the target, raise its render queue by 100, fade it in, tilt it with click ripples
 * and fade it out; the swipe also moves the hand along a direction. Awake publishes Instance, and
 * Initialize must run before any animation to cache the fader, tween and base render queue.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class TutorialAssets : MonoBehaviour
{
	/// <summary>
	/// Subtracted from nav-button positions, shifting those click targets 2 units along -z.
	/// </summary>
	private readonly Vector3 _doubleForward = Vector3.forward*2;
	public int HorizontalSwipeLength = 500;
	public ParticleSystem ClickRipples;
    public Vector3 ClickRipplesCompareToHand;
	public EnterPirateNamePopup EnterNamePopup;

    public GameObject FakeCloseDailyObject;
	public GameObject FakeToWheelObject;

	public GameObject FingerTip;
	public FirstIslandMessage FirstIslandMessage;
	public FirstTimeMessage FirstTimeMessage;
    public GameObject Hand;

    public Easing.EaseType SwipeEase = Easing.EaseType.EaseInQuart;

    public ParticleSystem SwipeEffect;
    public float SwipeSpeed = 1f;
    public int VerticalSwipeLength = 500;

	private GUIFader _handFader;
	private MoveTween _handMoveTween;
	private int _handRenderQueue;
    /// <summary>
    /// While true, new click or swipe requests end at once without doing anything.
    /// </summary>
    private bool _isAnimationPlaying;

    #region Singletone

    public static TutorialAssets Instance { get; private set; }

	#endregion

	public void DestroySingletone()
    {
        // Unity's bool conversion is false for destroyed objects; Instance is cleared either way.
        if( this && gameObject )
        {
            // Every child tk2dSprite, inactive ones included, has its sprite cleared before unused
            // assets are unloaded.
            var sprites = transform.GetComponentsInChildren<tk2dSprite>( true );
            foreach( var sprite in sprites )
            {
                sprite.SetSprite( null );
            }

            Resources.UnloadUnusedAssets();

            Destroy( gameObject );
        }
        Instance = null;
    }

    public void Initialize()
	{
	    _handFader = Hand.GetComponent<GUIFader>();
		_handMoveTween = Hand.GetComponent<MoveTween>();
		// The base render queue is cached so each play sets base plus 100 rather than stacking
		// increments.
		_handRenderQueue = Hand.GetComponent<Renderer>().material.renderQueue;
	}

    public void PlayHandAnimation(HandAnimations animation)
    {
        switch (animation)
        {
            case HandAnimations.None:
                break;
            case HandAnimations.PressButtonAnimation:
                // Targets one unit above the wheel button, converted from world to GUI space.
                StartCoroutine(PlayButtonClickAnimation(CameraManager.WorldPointToGUIPoint(JellySingletonHolder<IWheel, Wheel>.Instance.WheelButton.transform.position + Vector3.up)));
                break;
			case HandAnimations.SwipeToIsland:
                StartCoroutine(PlaySwipeAnimation(CameraManager.WorldPointToGUIPoint(JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.transform.position + Vector3.up * 20), Vector3.left));
				break;
            case HandAnimations.SwipeToOpenShop:
                StartCoroutine(PlaySwipeAnimation(JellySingletonHolder<IslandShop, IslandShop>.Instance.TopBar.transform.position, Vector3.up));
                break;
            case HandAnimations.ClickToOpenShop:
                StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<IslandShop, IslandShop>.Instance.TopBar.transform.position - Vector3.forward));
				break;
			case HandAnimations.PressItemInShopAnimation:
                StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<IslandShop, IslandShop>.Instance.ReturnItem(IslandItemType.Ships).Item.transform.position + Vector3.back*5));
                break;
			case HandAnimations.SwipeToWheel:
				StartCoroutine(PlaySwipeAnimation(FakeToWheelObject.transform.position, Vector3.right));
                break;
			case HandAnimations.SwipeToCloseDaily:
                StartCoroutine(PlaySwipeAnimation(FakeCloseDailyObject.transform.position, Vector3.down));
                break;
			case HandAnimations.SwipeToCloseShop:
                StartCoroutine(PlaySwipeAnimation(JellySingletonHolder<IslandShop, IslandShop>.Instance.TopBar.transform.position, Vector3.down));
                break;
			case HandAnimations.ClickOnLeaderboard:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<Leaderboards,Leaderboards>.Instance.GetFirstVisiblePlayerPosition() + Vector3.back));
				break;
			case HandAnimations.ClickToShowIsland:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<GUIManager,GUIManager>.Instance.IslandNavButton.transform.position - _doubleForward));
				break;
			case HandAnimations.ClickToShowWheel:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<GUIManager,GUIManager>.Instance.WheelNavButton.transform.position - _doubleForward));
				break;
			case HandAnimations.ClickToCloseDaily:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<GUIManager,GUIManager>.Instance.WheelNavButton.transform.position - _doubleForward));
				break;
			case HandAnimations.ClickToOpenMap:
				// These targets are the element's position minus (25, 30, 5).
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<GUIManager, GUIManager>.Instance.MapNavPosition.position - new Vector3(25, 30, 5)));
				break;
			case HandAnimations.ClickToOpenPirateShop:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<GUIManager,GUIManager>.Instance.IslandMapPopup.IslandMap.PirateBar.transform.position - new Vector3(25, 30, 5)));
				break;
			case HandAnimations.ClickToBuyPirate:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<GUIManager,GUIManager>.Instance.IslandMapPopup.IslandMap.PirateShop.Buttons.First().transform.position - new Vector3(25, 30, 5)));
				break;
			case HandAnimations.ClickToClaim:
				StartCoroutine(PlayButtonClickAnimation(JellySingletonHolder<ClaimMenu,ClaimMenu>.Instance.ClaimButton.transform.position - new Vector3(25, 30, 5)));
				break;
            default:
                // Any value without a case throws.
                throw new ArgumentOutOfRangeException("animation");
        }
    }

	// Use this for initialization
	void Awake ()
    {
        // Publishes this as the singleton and activates the ripple object.
        Instance = this;
        ClickRipples.gameObject.SetActive( true );
    }

	/// <summary>
	/// Timeline: fade in, wait 0.5 s, click (tilt to -12 degrees after 0.1 s), reset to -24 degrees
	/// at 0.2 s, then fade out 0.5 s later.
	/// </summary>
	private IEnumerator PlayButtonClickAnimation(Vector3 handPos)
	{
		if (!_isAnimationPlaying)
		{
			_isAnimationPlaying = true;
			_handMoveTween.Stop();
			// Offsets by FingerTip's local position so the fingertip, not the hand's pivot, lands
			// on handPos.
			Hand.transform.position = handPos - FingerTip.transform.localPosition;
			ResetHandRotation();
			Hand.SetActive(true);
		    Hand.GetComponent<Renderer>().material.renderQueue = _handRenderQueue + 100;
            yield return StartCoroutine(_handFader.FadeIn());
		    yield return new WaitForSeconds(0.5f);
		    StartCoroutine(PlayClick());

		    yield return new WaitForSeconds(0.2f);
		    ResetHandRotation();
            
		    yield return new WaitForSeconds(0.5f);
			_handFader.FadeOut(fadeInvincible: true);
			// The flag clears as the fade-out starts, since FadeOut is not awaited.
			_isAnimationPlaying = false;
        }
    }

	private IEnumerator PlaySwipeAnimation(Vector3 startPos, Vector3 direction)
	{
		if (!_isAnimationPlaying)
		{
			_isAnimationPlaying = true;
			_handMoveTween.Stop();
		    Hand.transform.position = startPos - FingerTip.transform.localPosition + Vector3.back*3;
		    ResetHandRotation();
		    Hand.SetActive(true);
		    Hand.GetComponent<Renderer>().material.renderQueue = _handRenderQueue + 100;
            yield return StartCoroutine(_handFader.FadeIn());
		    SwipeEffect.Play();
            yield return new WaitForSeconds(0.2f);
		    StartCoroutine(PlayClick());

		    yield return new WaitForSeconds(0.2f);

		    // Vertical directions use VerticalSwipeLength and all others use
		    // HorizontalSwipeLength; e.g. Vector3.left with 500 targets 500 units left of the
		    // hand.
		    var swipeLength = HorizontalSwipeLength;
            if (direction == Vector3.up || direction == Vector3.down)
		        swipeLength = VerticalSwipeLength;

		    _handMoveTween.Play(Hand.transform.position + direction*swipeLength, SwipeSpeed, SwipeEase);
            yield return new WaitForSeconds(0.35f);
            // HandFadedOut stops and clears the swipe particles once the hand has faded.
            _handFader.FadeOut(HandFadedOut, true);
            _isAnimationPlaying = false;
        }
    }

    private IEnumerator PlayClick()
    {
        // Ripples are placed at the hand's local position plus ClickRipplesCompareToHand.
        ClickRipples.transform.localPosition = Hand.transform.localPosition + ClickRipplesCompareToHand;
        ClickRipples.Play();
        yield return new WaitForSeconds(0.1f);
        Hand.transform.localRotation = Quaternion.Euler(0, 0, -12);
    }

    private void ResetHandRotation()
    {
        Hand.transform.localRotation = Quaternion.Euler(0, 0, -24);
    }

	public void ShowEnterNamePopup()
	{
		EnterNamePopup.Show();
	}
    /// <summary>
    /// Clears the busy flag before fading, so a new animation can start at once.
    /// </summary>
    public void FadeHand()
	{
	    _isAnimationPlaying = false;
        _handFader.FadeOut(fadeInvincible: true);
    }

    private void HandFadedOut()
    {
        SwipeEffect.Stop();
        SwipeEffect.Clear();
    }

    public enum HandAnimations
	{
		None,
		PressButtonAnimation,
		SwipeToIsland,
		SwipeToOpenShop,
        PressItemInShopAnimation,
		SwipeToWheel,
		SwipeToCloseDaily,
		SwipeToCloseShop,
		ClickToOpenShop,
		ClickOnLeaderboard,
		ClickToShowIsland,
		ClickToShowWheel,
		ClickToCloseDaily,
		ClickToOpenSideMenu,
		ClickToOpenMap,
		ClickToOpenPirateShop,
		ClickToBuyPirate,
		ClickToClaim
	}
}
