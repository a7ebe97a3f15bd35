/*
 * Settings panel that swaps its social-login widgets to match the FacebookProxy login state each
 * time it is enabled, and fills the connect-bonus labels from the login response's
 * fb_connect_spin_bonus. Its public methods are button targets that open support, FAQ and credits
 * pages, drive the GameCenterManager login or achievements page, and send a promo code to
 * CKMClient. Callback then turns the reply into exactly one of the GUIManager promo popups, or
 * none for unlisted codes.
 */
using UnityEngine;
using MideRel.Utils;

public class SettingsMenu : JellySingleton<SettingsMenu, SettingsMenu> {
	
	public UIButton LoginButton;
	public UIButton LikeButton;
	public UIButton DisconnectButton;
	public GameObject PirateSprite;
	public exSpriteFont PirateBottleLabel;
	public exSpriteFont FbConnectWinAmount;
	public tk2dSprite ConnectedSprite;
	public tk2dSprite FacebookTitle;
	public exSpriteFont FacebookText;
	public exSpriteFont PromoText;
	public exSpriteFont LikeText;
	public Transform TutorialContainer;
	public GameObject NotificationsContainer;
	public GameObject AutoSpinContainer;
	public Transform BottomButtons; 
	public tk2dSprite GooglePlayService;
	
	public float BottomButtonsAndroidX = -178;
	
	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	private const string FANPAGE_SPRITE_NAME = "settings_fanPage_tab";
	
	/// <summary>
	/// Format template: {0} receives the spin bonus, already formatted with thousands separators by
	/// Start.
	/// </summary>
	private const string CONNECT_FB_TEXT = "Connect to Facebook\nand get {0} spins now!";
	
	/// <summary>
	/// Runs on every enable, so the login-dependent widgets refresh each time the panel is
	/// reopened.
	/// </summary>
	private void OnEnable() {	
		// Before the game is initialised there is no login state or login response to read, so the
		// widgets keep whatever state they last had.
		if(!GameManager.Instance.IsInit) {
			return;}
		
		if(FacebookProxy.Instance.IsLoggedIn) {
			LoginButton.gameObject.SetActive(false);
			LikeButton.gameObject.SetActive(true);
			LikeText.gameObject.SetActive(true);
			PirateSprite.gameObject.SetActive(false);
			FacebookText.gameObject.SetActive(false);
			// DisconnectButton and ConnectedSprite are optional references and may be left
			// unassigned; LoginButton, LikeButton and the other widgets are used without null
			// checks.
			if(DisconnectButton != null) {
				DisconnectButton.gameObject.SetActive(true);
			}
			if(ConnectedSprite != null) {	
				ConnectedSprite.gameObject.SetActive(true);
			}
		} else {
			LoginButton.gameObject.SetActive(true);
			LikeButton.gameObject.SetActive(false);
			LikeText.gameObject.SetActive(false);
			PirateSprite.gameObject.SetActive(true);
			// The bonus label is only filled in the logged-out branch, because that is the only
			// branch that shows PirateSprite.
			PirateBottleLabel.text = LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString();
			PirateBottleLabel.Commit();
			if(DisconnectButton != null) {			
				DisconnectButton.gameObject.SetActive(false);
			}
			if(ConnectedSprite != null) {
				ConnectedSprite.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Does the same thing as OpenSupport.
	/// </summary>
	public void ShowExternalSupport() {
		ExternalLinkManager.OpenMainSupportPage();
	}

	public void OpenCredits() {
		// Records the credits view for achievements before the popup coroutine starts.
		AchievementManager.OnWatchCredits();
		StartCoroutine(GUIManager.Instance.CreditsPopup.Show(false));
	}
	
	public void OpenSupport() {
		ExternalLinkManager.OpenMainSupportPage();
	}
	
	public void OpenHelp() {
		ExternalLinkManager.OpenFAQPage();
	}
	
	public void GooglePlayClicked() {
		// A signed-in user goes straight to the achievements page; otherwise the flag is set
		// before Initialize so the login can be treated as user-initiated.
		if(GameCenterManager.IsUserAuthenticated()) {
			GameCenterManager.OpenAchievementsPage();
		} else {
			GameCenterManager.DidInitiateGooglePlayLogin = true;
			GameCenterManager.Initialize(false);
		}
	}
	
	public void DisconnectFromGooglePlay() {
		GameCenterManager.Disconnect();
	}
	
	public void SubmitPromiCode() {
		// An empty field shows the problem popup without contacting the server.
		if(string.IsNullOrEmpty(PromoText.text)) {
			GUIManager.Instance.ShowPromoCodeProblemPopup();		
			return;
		}
		
		CKMClient.Instance.UsePromoCode(PromoText.text, Callback);
	}
	
	private void Callback(PromoCodeResponse promoCodeResponse) {
		// An invalid response shows the generic problem popup and its ErrorCode is not examined.
		if(!promoCodeResponse.IsValid) {
			GUIManager.Instance.ShowPromoCodeProblemPopup();
			return;
		}
			
		// Error codes not listed below produce no popup at all.
		switch(promoCodeResponse.ErrorCode) {
		case ErrorCodeType.PromoDoesntExist:
			GUIManager.Instance.ShowPromoCodeNonExistantPopup();
			break;
			
		case ErrorCodeType.PromoTappedOut:
			GUIManager.Instance.ShowPromoCodeTappedPopup();
			break;
			
		case ErrorCodeType.PromoExpired:
			GUIManager.Instance.ShowPromoCodeExpiredPopup();
			break;
			
		case ErrorCodeType.PlayerAlreadyUsedPromo:
			GUIManager.Instance.ShowPromoCodeUsedPopup(); 
			break;
			
		case ErrorCodeType.OK:
			// Only OK passes the granted Amount and PromoType on to the success popup.
			GUIManager.Instance.ShowPromoCodeSuccess(promoCodeResponse.Amount, promoCodeResponse.PromoType);
			break;
		}
	}
		
	public override void Init() {
	}
	
	public void Start() {
		// The bottom buttons are always moved to BottomButtonsAndroidX, and the GooglePlayService
		// sprite is always shown.
		BottomButtons.SetPositionX(BottomButtonsAndroidX);
				
		GooglePlayService.gameObject.SetActive(true);
		// "N0" adds group separators and no decimals, e.g. a bonus of 1500 becomes "1,500" under
		// an English culture, giving "Connect to Facebook\nand get 1,500 spins now!".
		FbConnectWinAmount.text = string.Format(CONNECT_FB_TEXT, LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString("N0"));
		FbConnectWinAmount.Commit();
	}
				
	/// <summary>
	/// Destroys the whole container object rather than just hiding it.
	/// </summary>
	public void DestroyAutoSpinElement() {
		Destroy(AutoSpinContainer);
	}
}
