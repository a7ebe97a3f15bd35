/*
 * A singleton popup that offers free spins for watching a video, opened when the floating bottle
 * is clicked. Init hides the popup and stores the bottle art's scale. Show enables the popup,
 * chooses its contents and fades it in with the bottles growing, and ClosePopup reverses these
 * steps. When the video cap is reached, the confirm button only closes the popup and a TimeCounter
 * countdown, started from the token countdown's remaining seconds, shows when more videos come.
 * ConfirmButton.Function is given the name of GetVideoClicked or CloseClicked for the current
 * state.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
[RequireComponent(typeof(TimeCounter))]
public class SpinPromotionPopup : JellySingleton<SpinPromotionPopup, SpinPromotionPopup> {
	public float				BeamRotationSpeed = 5.0F;

	public GameObject			CloseButton;

	public DynamicButton		ConfirmButton;

	public exSpriteFont			TextLineOne;
	public exSpriteFont			TextLineTwo;
	public exSpriteFont			TimerText;

	public ScaleTween			SpinBottles;
	public GameObject			Beams;
	public float				BottlesShowTime;
	public Easing.EaseType		BottlesEaseType;

	public event System.Action	OnClickedGetOffers;

	GUIFader					_guiFader;
	Transform					_beamsTranform;

	TimeCounter					_timer;

	int							_videoSpinAward = 0;
	Vector3						_spinBottlesScale;

	public override void Init() {
		JellySingletonHolder<AndroidInputManager, AndroidInputManager>.Instance.OnClosePopup += GotCloseEvent;

		_guiFader = GetComponent<GUIFader>();

		// The scale set in the editor is kept as the target of the show tween, and the bottles
		// start at zero so they grow in.
		_spinBottlesScale = SpinBottles.transform.localScale;
		SpinBottles.transform.localScale = Vector3.zero;

		gameObject.SetActive(false);
		JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.OnFloatingBottleClicked += ShowPopup;

		_beamsTranform = Beams.transform;

		_timer = GetComponent<TimeCounter>();
		// The timer is seeded once, from the token countdown's value at Init time; this class does
		// not read that countdown again.
		_timer.Init(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.RemainingSeconds);
		_timer.OnTimerTick += UpdateTimer;
		_timer.OnTimerDone += TimerEneded;
	}

	void ShowPopup() {
		// The coroutine runs on GameManager because this object is inactive while hidden, and an
		// inactive object cannot start its own coroutines.
		JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(Show());
	}

	public IEnumerator Show() {
		// Refs: https://stackoverflow.com/a/35934567
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
			// After activating, this waits for the end of the frame so the contents are written to
			// an object that has been through a frame.
			yield return new WaitForEndOfFrame();
		}

		// The award is read again on every show, so a changed login value is picked up the next
		// time the popup opens.
		_videoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;

		SetContents();

		JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);

		// Input is limited to the confirm and close buttons until FadeOutCallback clears the modal
		// state.
		JellySingletonHolder<PirateKings.Input.LegacyInputManager, PirateKings.Input.LegacyInputManager>.Instance.SetModal(new GameObject[] { ConfirmButton.gameObject, CloseButton });
		StartCoroutine(_guiFader.FadeIn());

		SpinBottles.Play(_spinBottlesScale, BottlesShowTime, BottlesEaseType);

		AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.GetIncentiveOffers);
	}

	void SetContents() {
		if (JellySingletonHolder<IncentiveManager, IncentiveManager>.Instance.ReachedMaxCap) {
			ConfirmButton.ChangeVisual("OK");
			ConfirmButton.Function = "CloseClicked";

			TextLineOne.text = "No videos available";
			TextLineTwo.text = "at the moment";

			TextLineOne.Commit();
			TextLineTwo.Commit();

			TimerText.gameObject.SetActive(true);
			// The timer runs only in the capped state, and ClosePopup pauses it, so it ticks only
			// while the capped popup is open.
			_timer.Run();
			
		} else {
			ConfirmButton.ChangeVisual("GET SPINS");
			ConfirmButton.Function = "GetVideoClicked";

			TextLineOne.text = "Watch a video and";
			// The plural follows the count: an award of 1 gives "get 1 free spin!" and 3 gives
			// "get 3 free spins!". An award of 0 also takes the singular form.
			TextLineTwo.text = string.Format("get {0} free spin{1}!", _videoSpinAward, _videoSpinAward > 1 ? "s" : string.Empty);

			TextLineOne.Commit();
			TextLineTwo.Commit();

			TimerText.gameObject.SetActive(false);
		}
	}

	void UpdateTimer(System.TimeSpan time) {
		// D2 pads each field to two digits, so 1 h 5 min 9 s shows "MORE IN 01:05:09". Days are
		// dropped because only the Hours component is used.
		TimerText.text = string.Format("MORE IN {0:D2}:{1:D2}:{2:D2}",
			time.Hours, time.Minutes, time.Seconds);
		TimerText.Commit();
	}

	void TimerEneded() {
		TimerText.text = "Please restart the game";
		TimerText.Commit();
	}

	bool GotCloseEvent() {
		// This is the back-button handler. It returns false when the popup is hidden, meaning
		// nothing was handled, and true after closing.
		if(!gameObject.activeSelf) return false;
		CloseClicked();
		return true;
	}

	public void GetVideoClicked() {
		AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.GetIncentiveOffers, AnalyticsManager.ExtraData.OpenedOfferwall);

		ClosePopup();

		JellySingletonHolder<IncentiveManager, IncentiveManager>.Instance.PlayVideo();

		JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);

		// Subscribers are notified only after the video has been asked to play and the popup has
		// started closing.
		if (OnClickedGetOffers != null)
			OnClickedGetOffers();
	}

	public void CloseClicked() {
		AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.GetIncentiveOffers,
			JellySingletonHolder<IncentiveManager, IncentiveManager>.Instance.ReachedMaxCap ? AnalyticsManager.ExtraData.CloseMaxReached : AnalyticsManager.ExtraData.CloseNoMaxReached);

		ClosePopup();
	}

	void ClosePopup() {
		_guiFader.FadeOut(FadeOutCallback);

		JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);

		// The countdown is paused while the popup is hidden; SetContents runs it again on the next
		// capped show.
		_timer.Pause();

		SpinBottles.Play(Vector3.zero, BottlesShowTime, BottlesEaseType);
	}

	void FadeOutCallback() {
		// This runs only when the fade-out ends, so input stays limited to the popup's buttons for
		// the whole fade.
		JellySingletonHolder<PirateKings.Input.LegacyInputManager, PirateKings.Input.LegacyInputManager>.Instance.ClearModal();
	}

	private void Update() {
		// The beams spin only while they are active, at BeamRotationSpeed degrees per second
		// scaled by the frame time; the default of 5 gives 5 degrees each second.
		if (Beams.activeSelf)
			_beamsTranform.Rotate(0, 0, BeamRotationSpeed * Time.deltaTime);
	}
}
