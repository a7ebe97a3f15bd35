/*
 * Slide-out main menu whose drag progress, reported by DraggbleUI, drives the scene. OnUpdateSlide
 * turns the main camera and pushes two sets of HUD transforms off screen in proportion to the
 * slide. It also shows or hides the navigation buttons, the island overlays and the token meter at
 * the fully closed and partly open states. OnSlideFinish switches the input mode and collider and,
 * on close, restores the island shop. Init must run first, after GameManager is initialised,
 * because it caches the DraggbleUI and MoveTween components and subscribes to coin, news,
 * lock-state and close-menu events. The notification counters feed a total badge through
 * OnNotificationCountChange. The button handlers mostly start TransitionManager transitions, or
 * slide in the inner left menu that holds Settings and Profile.
 */
using UnityEngine;
using System.Collections;
using MideRel.Utils;

[RequireComponent(typeof(DraggbleUI))]
[RequireComponent(typeof(MoveTween))]
public class SideMenu : JellySingleton<SideMenu, SideMenu> {

	/// <summary>
	/// Moved vertically by OnUpdateSlide, in the opposite direction to the slide.
	/// </summary>
	public Transform[] DownHideUI;
	public InnerMenu LeftMenu;
	public tk2dSprite LeftMenuBG;
	public GameObject Profile;
	/// <summary>
	/// Moved horizontally by OnUpdateSlide, in step with the slide.
	/// </summary>
	public Transform[] RightHideUI;
	public GameObject Settings;
	public NotificationCounter TotalNotificationCounter;
	public NotificationCounter NewsCounter;
	public NotificationCounter ShopCounter;
	public NotificationCounter DailyCounter;
	public NotificationCounter MapCounter;
	public GameObject RepairNotification;
	public PlayerAvatar PlayerAvatar;
	public GameObject CloseCollider;
	public exSpriteFont CashText;
	public exSpriteFont StarText;
	public exSpriteFont PlayerName;
	public exSpriteFont SpinsText;
	public TokenCountdown TokenCountdown;
	public Transform InnerMenuOpenMarker;
	/// <summary>
	/// Degrees of camera yaw per unit of slide delta.
	/// </summary>
	public float CameraRotateAmount = -30f;
	
	[SerializeField]
	private Collider _labelCollider;
	[SerializeField]
	private Collider _edgeCollider;
		
	private MoveTween _moveTween;
	/// <summary>
	/// Distance that the HUD pieces travel over a full slide; Init takes it from the menu's own
	/// resting local x.
	/// </summary>
	private float _xAdditionToMenus;
	/// <summary>
	/// Distance of the inner-menu open position, measured once on the first SlideLeftMenu call and
	/// then reused.
	/// </summary>
	private float _innerMenuOpenX;
	private bool _setOpenPosition;
	
	public DraggbleUI DraggbleUI {
		get; 
		private set;
	}
	
	public bool LeftMenuIsOpen {
		get; set;
	}
	
	public override void Init() {
		
		// Returns before any subscriptions are made, so DraggbleUI and _moveTween stay unset if
		// this runs before the game is initialised.
		if(!GameManager.Instance.IsInit) {
			return;}
		
		// The daily badge shows the slot machine's coin count, and OnCoinAmountChange keeps it in
		// sync.
		DailyCounter.SetNotifications(SlotMachine.Instance.CoinCount);
		TotalNotificationCounter.SetNotifications(0);
		NewsCounter.SetNotifications(0);
		ShopCounter.SetNotifications(0);
		// The map badge is active only when the cash collector is enabled and still locked.
		SetMapNotificationsActivity(IslandCashCollector.Instance.IsEnabled && !IslandCashCollector.Instance.IsLocked);
		if(IslandCashCollector.Instance.IsEnabled) {
			// The lambda stays subscribed for the object's lifetime, and unlocking hides the map
			// badge again.
			IslandCashCollector.Instance.ChangedLockState += isLocked => SetMapNotificationsActivity(!isLocked);
		}
		
		NewsManager.Instance.OnProcessNews += OnProcessNewsCallback;
		
		// For example, a menu resting at local x -240 gives 240, so a full slide moves each HUD
		// piece 240 units.
		_xAdditionToMenus = Mathf.Abs(transform.localPosition.x);
		
		DraggbleUI = GetComponent<DraggbleUI>();
		DraggbleUI.OnUpdateSlide += OnUpdateSlide;
		DraggbleUI.OnSlideFinish += OnSlideFinish;
		
		_moveTween = GetComponent<MoveTween>();
		
		SlotMachine.Instance.OnCoinAmountChange += OnCoinAmountChange;
		
		AndroidInputManager.Instance.OnCloseMenu += GotCloseEvent;
	}
	
	private void OnProcessNewsCallback(INewsItem[] newsItems, int amountUnread, bool receivedWhilePlaying, double secondsSinceLastReadNews) {
		// Adds to the current count instead of replacing it, e.g. 2 already shown plus 3 unread
		// gives 5.
		NewsCounter.SetNotifications(amountUnread + NewsCounter.NotificationCount);
	}
	
	public void AddLockedIslandsNotification() {
		if(IslandCashCollector.Instance.IsEnabled && IslandCashCollector.Instance.IsLocked && !SaveManager.SawLockedIslandsNotification) {
			MapCounter.gameObject.SetActive(true);
			MapCounter.SetNotifications(1);
		}
	}
	
	/// <summary>
	/// Only the enabled branch hooks MapCounter's change callback; every branch hooks the news,
	/// shop and daily counters.
	/// </summary>
	private void SetMapNotificationsActivity(bool isEnabled) {
		if(isEnabled) {
			MapCounter.gameObject.SetActive(true);
			MapCounter.SetNotifications(0);
			NewsCounter.OnNotificationCountChange = ShopCounter.OnNotificationCountChange =	MapCounter.OnNotificationCountChange = DailyCounter.OnNotificationCountChange = OnNotificationCountChange;
		} else {
			MapCounter.gameObject.SetActive(false);
			NewsCounter.OnNotificationCountChange = ShopCounter.OnNotificationCountChange =	DailyCounter.OnNotificationCountChange = OnNotificationCountChange;
		}
	}
	
	private bool GotCloseEvent() {
		// Returns false, and does nothing, when the menu is closed or an inner left menu is open;
		// otherwise it starts the close slide and returns true.
		if(!DraggbleUI.IsOpen || LeftMenuIsOpen) {
			return false;
		}
		
		StartCoroutine(DraggbleUI.WaitSlideClose());
		return true;
	}
	
	/// <summary>
	/// The collider change always happens after a yield, even with the default delay of 0, so it is
	/// never applied synchronously.
	/// </summary>
	public IEnumerator EnableCollider(bool isEnabled, float delay = 0) {
		yield return new WaitForSeconds(delay);
				
		_labelCollider.enabled = isEnabled;
		_edgeCollider.enabled = isEnabled;
	}
	
	private void OnInnerMenuShowComplete() {
		// The statistics camera is shown only when the profile page, rather than settings, slid
		// in.
		if(Profile.activeSelf) {
			StatisticsCamera.Instance.Show();
		}
	}
	
	private void OnNotificationCountChange() {
		RecalcTotalNotifications();
	}
	
	private void OnCoinAmountChange(int coinAmount) {
		DailyCounter.SetNotifications(coinAmount);
	}
	
	public void RecalcTotalNotifications() {
		// For example, news 2, shop 0, daily 3 and map 1 give a total badge of 6.
		TotalNotificationCounter.SetNotifications(NewsCounter.NotificationCount + ShopCounter.NotificationCount
			+ DailyCounter.NotificationCount + MapCounter.NotificationCount);
	}

	private void OnSlideFinish(bool isOpen) {
		// While open, input is limited to UI; once closed, full input is enabled.
		PirateKings.Input.LegacyInputManager.Instance.SetInputMode(isOpen ? PirateKings.Input.InputMode.uiEnabled : PirateKings.Input.InputMode.enabled);
		CloseCollider.SetActive(isOpen);
		if(isOpen) {
			//force garbage collect when menu is opened to minimize stuttering
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
		
		// Reopening the shop tab on close is skipped while a shop tab is already showing, outside
		// the island view, during the treasure animation, or mid-transition.
		if(!isOpen && !IslandShop.Instance.IsTabShowing && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView 
			&& !FinishIslandTreasure.Instance.IsPlaying && !TransitionManager.Instance.IsTransitioning) {
			StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(true));
		}
	}

	private void OnUpdateSlide(float delta) {
		// delta is the change in slide progress, so with CameraRotateAmount -30 a delta of 0.1
		// turns the camera -3 degrees, and a slide back turns it the other way.
		Camera.main.transform.Rotate(0, delta * CameraRotateAmount, 0);
		
		foreach(Transform t in RightHideUI) {
			t.Translate(delta * _xAdditionToMenus, 0, 0);
		}
		
		foreach(Transform t in DownHideUI) {
			t.Translate(0, delta * -_xAdditionToMenus, 0);
		}
		
		// Show the nav buttons when all the way closed
		if (!TransitionManager.Instance.IsTransitioning)
		{
			// Progress is compared exactly with 0, so these branches fire only once the slide has
			// fully returned to 0.
			if (DraggbleUI.CurrentSlideProgress == 0)
			{
				GUIManager.Instance.ShowNavigationButtons();
			}
			else if (DraggbleUI.CurrentSlideProgress > 0)
			{
				GUIManager.Instance.HideNavigationButtons();
			}
			
		// In the island view, a closed menu restores the shop collider and either the
		// finish-island messages or the island name.
		if(TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView) {
			if(DraggbleUI.CurrentSlideProgress == 0) {
				IslandShop.Instance.GetComponent<Collider>().enabled = true;
				//Hackish code for finish island
				if(IslandManager.Instance.DidFinishIsland) {
					GUIManager.Instance.ShowFinishIsland();
					if(IslandManager.Instance.DidFinishMaxIsland) {
						GUIManager.Instance.ShowFinalIslandMessage();
					}
				}
				else if(!IslandNameView.Instance.IsOpen && !IslandManager.Instance.DidFinishIsland && !IslandShop.Instance.DraggbleUI.IsOpen) {
					StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
				}
			}
			else if (DraggbleUI.CurrentSlideProgress > 0) {
				// Any partial opening closes the shop tab, the finish-island panel and the name
				// view so that they do not overlap the menu.
				if(IslandShop.Instance.IsTabShowing) {
					StartCoroutine(IslandShop.Instance.DraggbleUI.WaitSlideClose());
					StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(false));
				}
				
				if(GUIManager.Instance.FinishedIsland.IsVisible) {
					GUIManager.Instance.HideFinishIsland();
					GUIManager.Instance.ActionPopup.Hide();					
				}
				
				if(IslandNameView.Instance.IsOpen) {
					IslandNameView.Instance.Hide(false);
				}
			}
		}
		}
		
		//show and hide token meter
		if(TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine) {
			// On the slot machine the token meter reappears only when the menu is fully closed,
			// the meter is hidden and no transition is running.
			if(DraggbleUI.CurrentSlideProgress == 0 && !TokenCountdown.Fader.IsVisible && !TransitionManager.Instance.IsTransitioning) {
				StartCoroutine(TokenCountdown.Show());
			}
			else if(DraggbleUI.CurrentSlideProgress > 0 && TokenCountdown.Fader.IsVisible) {
				TokenCountdown.Hide();
			}
		}
	}

	private void SlideLeftMenu() {
		LeftMenuIsOpen = true;
		// The completion callback is reassigned on every call so that OnInnerMenuShowComplete runs
		// when this tween ends.
		_moveTween.OnTweenComplete = OnInnerMenuShowComplete;
		LeftMenu.gameObject.SetActive(true);
		if(!_setOpenPosition) {	
			// The marker distance is taken only on the first call, while the menu is at its
			// current position.
			_innerMenuOpenX = Mathf.Abs(transform.position.x - InnerMenuOpenMarker.position.x);
			_setOpenPosition = true;
		}
			
		_moveTween.Play(new Vector3(_innerMenuOpenX, 0, 0), 0.5f, Easing.EaseType.EaseInOutCubic);
	}

	public void ButtonClickWheel() {
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));
	}

	public void ButtonClickMyIsland() {
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
	}

	public void ButtonClickIslandShop() {
		// Once the last island is finished, the shop is not slid open and the player is only taken
		// to the island view.
		if(IslandManager.Instance.DidFinishMaxIsland) {
			StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
			return;
		}
		
		// The shop's SlideOpen is handed to TransitionTo instead of being called here.
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, 
			TransitionManager.TransitionTrigger.None, IslandShop.Instance.DraggbleUI.SlideOpen));
	}

	public void ButtonClickIslandNews() {
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));
		StartCoroutine(NewsMenu.Instance.Show());
		// Recalculates the total badge immediately after the news menu is asked to show.
		RecalcTotalNotifications();
	}

	public void ButtonClickLeaderboards() {
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));
		// Run on GameManager rather than this menu.
		GameManager.Instance.StartCoroutineHelper(Leaderboards.Instance.Show());
	}

	public void ButtonClickStore() {		
		StartCoroutine(GUIManager.Instance.ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.Menu, PremiumStore.PremiumStoreAnalytics.OpenStoreButton.MenuButton.ToString()));
	}

	public void ButtonClickDailySlot() {
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine,
			TransitionManager.TransitionTrigger.MenuButton));
	}

	public void ButtonClickSettings() {
		// Ignored until the menu is fully open, i.e. progress reaches 1.
		if(DraggbleUI.CurrentSlideProgress < 1) {
			//dont open inner menus until all the way open
			return;
		}
		SlideLeftMenu();
		Settings.SetActive(true);
		Profile.SetActive(false);
	}

	public void ButtonClickEditProfile() {
		if(DraggbleUI.CurrentSlideProgress < 1) {
			//dont open inner menus until all the way open
			return;
		}
		SlideLeftMenu();
		Profile.SetActive(true);
		Settings.SetActive(false);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.UIClick);
	}
	
	public void ButtonClickMap() {
		// Opening the map while it is still locked marks the lock notice as seen for good and
		// clears the map badge.
		if(IslandCashCollector.Instance.IsEnabled && IslandCashCollector.Instance.IsLocked && !SaveManager.SawLockedIslandsNotification) {
			SaveManager.SawLockedIslandsNotification = true;
			MapCounter.SetNotifications(0);
			RecalcTotalNotifications();
		}
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));
		StartCoroutine(ShowMap());
	}
	
	public void ButtonClickInvite() {
		StartCoroutine(ShowInvitePopup());
	}
	
	private IEnumerator ShowMap() {
		// Waits for the side menu to finish closing before the map popup is shown.
		yield return StartCoroutine(DraggbleUI.WaitSlideClose());
		yield return StartCoroutine(GUIManager.Instance.IslandMapPopup.Show(false));
	}
	
	private IEnumerator ShowInvitePopup() {
		yield return StartCoroutine(DraggbleUI.WaitSlideClose());
		// A logged-out player gets the connect popup of the Invite type instead of the invite
		// list.
		if(FacebookProxy.Instance.IsLoggedIn) {
			StartCoroutine(InvitePopup.Instance.Show(AnalyticsManager.ExtraData.Menu));
		} else {
			GUIManager.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Invite);
		}
	}
	
	public Vector3 GetLabelPosition() {
		// World-space centre of the label collider's bounds.
		return _labelCollider.bounds.center;
	}
}
