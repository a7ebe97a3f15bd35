/*
 * Drives one reusable modal message box that is rebuilt for each PopupType. Initialize records the
 * positions, fonts and scale set in the scene, and Reset restores them and hides every optional
 * part. SetMessageType then turns on only the elements, texts and modal targets the chosen type
 * needs. Show activates the object, runs the base popup show, fades in, applies the type and plays
 * a scale tween. ConfirmAction acts on CurrentPopupType and then calls Close, which logs
 * analytics, cleans up out-of-spins state and fades out; OnFadedOut resets the layout and hands
 * over to the next popup. Initialize must run before the first Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PirateKings.Input;
using UnityEngine;
using MideRel;
using MideRel.Utils;
using PirateKings;

/// <summary>
/// The ValueToTween fetched in Initialize drives the grow-in scale animation played by Show.
/// </summary>
[RequireComponent(typeof (ValueToTween))]
public class MessagePopup : Popup
{
    /// <summary>
    /// Large "+N" number shown beside Icon. Its colours, position and scale are set per case,
    /// either from the cash set or the spin set of fields below.
    /// </summary>
    public exSpriteFont Amount;
    public GameObject Beams;
    public exSpriteFont ButtonText;
    public DynamicButton CancelButton;
    public DynamicButton CloseBigButton;
    public DynamicButton ConfirmButton;
    /// <summary>
    /// Cash layout used by PromoCodeSuccess with PromoType.Cash and by OutOfCash.
    /// </summary>
    public Vector3 CashAmountPosition;
    public Vector3 CashAmountScale;
    public Vector3 CashIconPosition;
    /// <summary>
    /// The cash style gives top and bottom text colours separately, while the spin style below uses
    /// one colour for both.
    /// </summary>
    public Color CashOutlineColor;
    public Color CashTextBotColor;
    public Color CashTextTopColor;
    public DynamicButton FacebookButton;
    public tk2dSprite FacebookBanner;
    public GameObject FacebookIcons;
    public exSpriteFont FbConnectWinAmount;
    public GUIFader FadingObject;
    public tk2dSprite Icon;
    public GameObject LimitedOffer;
    public UIButton PurchaseButton;
    public GameObject PurchaseContainer;
    public GameObject RatingPopup;
    public FinishIslandPopup FinishIslandPopup;
    /// <summary>
    /// Spin layout used by PromoCodeSuccess with PromoType.Spins, ConnectToFacebook and OutOfSpins.
    /// </summary>
    public Vector3 SpinAmountPosition;
    public Vector3 SpinAmountScale;
    public Vector3 SpinIconPosition;
    /// <summary>
    /// OutOfCashTheft moves and restyles the shared Title, Text, Icon and CloseBigButton with these
    /// values; Reset puts all of them back except Icon, which it only hides.
    /// </summary>
    public Vector3 OutOfCashTheftIconPosition;
    public Vector3 OutOfCashTheftTextPosition;
    public Vector3 OutOfCashTheftTitlePosition;
    public exBitmapFont OutOfCashTheftTitleFont;
    public exBitmapFont OutOfCashTheftTextFont;
    public Vector3 OutOfCashTheftButtonPosition;
    public Vector3 OutOfCashTheftButtonScale;
    public Color SpinOutlineColor;
    public Color SpinTextColor;
    public exSpriteFont SpinWaitTime;
    public tk2dSprite SuccessBanner;
    public exSpriteFont Text;
    public exSpriteFont Title;
    /// <summary>
    /// Title position used when SuccessBanner or FacebookBanner sits above the title.
    /// </summary>
    public Vector3 TitlePositionWithBanner;



    #region Popup content
    private const string SPACE = " "; 
    private const string YARRR_BTN_TEXT = "YARRR";
    private const string YES_BTN_TEXT = "YES";
    private const string COLLECT_BTN_TEXT = "COLLECT";
    private const string RESET_BTN_TEXT = "RESET";
    private const string CANCEL_BTN_TEXT = "CANCEL";
    private const string BACK_BTN_TEXT = "BACK";
    private const string DISCONNECT_BTN_TEXT = "DISCONNECT";
    private const string CONNECT_BTN_TEXT = "LOGIN";

    private const string SPIN_ICON_TEXTURE = "SpinIcon_large";
    private const string CASH_ICON_TEXTURE = "cash_3coins";
    private const string OUT_OF_CASH_THEFT_TEXTURE = "Skull2_with_bg";
    private const string WON_TITLE = "YOU WON:";
    private const string CONNECT_TO_FACEBOOK_TITLE = "Invite friends and\n   get more spins";
    private const string FACEBOOK_DISCONNECT_TITLE = "DISCONNECT?";
    private const string FACEBOOK_DISCONNECT_TEXT = "Your progress on this\naccount will be saved";
    private const string CODE_PROBLEM_TITLE = "OOPS...";
    private const string CODE_PROBLEM_TEXT = "There was a problem\n       with your code";
    private const string CODE_EXPIRED_TITLE = "Sorry!";
    private const string CODE_EXPIRED_TEXT = "But this promo is over";
    private const string CODE_NONEXISTANT_TEXT = "That code doesn't exist";
    private const string CODE_USED_TITLE = "AARGH!";
    private const string CODE_USED_TEXT = "You've already used this code";
    private const string RESET_TITLE = "ARE YOU SURE?";
    private const string RESET_TEXT = "Pressing RESET will completely\n   erase your progress on this \n            device and servers";
    private const string OUT_OF_SPINS_TITLE = "You are out of spins";
    /// <summary>
    /// Seconds are padded to two digits, so 4 minutes 7 seconds gives "or wait 4:07 minutes".
    /// </summary>
    private const string WAIT_UNFORMATTED = "or wait {0}:{1:D2} minutes";
    private const string OUT_OF_CASH_TITLE_1 = "Not enough cash!";
    /// <summary>
    /// {1:N0} adds group separators, so a name and 12500 give "&lt;name&gt; just stole" and
    /// "$12,500 from you!" on the next line in an English culture.
    /// </summary>
    private const string OUT_OF_CASH_THEFT_TEXT = "{0} just stole\n${1:N0} from you!";
    private const string OUT_OF_CASH_THEFT_TITLE = "OH NO!";
    private const string BUY_CASH_BUTTON_TEXT = "BUY CASH";
    /// <summary>
    /// Formatted store price followed by its currency code, separated by a space.
    /// </summary>
    private const string PRICE_BUTTON_TEXT = "{0} {1}";
    /// <summary>
    /// Prefixes a plus sign, so "500" becomes "+500".
    /// </summary>
    private const string AMOUNT_TEXT = "+{0}";

    private const string DISCONNECT_GOOGLE_PLAY =
        "\n     Disconnect from\nGoogle Play Services?";

    private const string SESSION_EXPIRED_TITLE = "CONNECTION ERROR";

    private const string SESSION_EXPIRED_TEXT =
        "   There was a problem\nconnecting to the game";

    private const string SESSION_EXPIRED_BUTTON = "TRY AGAIN";

    /// <summary>
    /// Shown as "+20" on the ConnectToFacebook popup.
    /// </summary>
    private const int INVITE_FRIEND_SPINS = 20;

    #endregion



    /// <summary>
    /// Text sizes passed to ChangeVisual for the COLLECT, DISCONNECT and RESET button labels.
    /// _connectedFontSize is also used as the SessionExpired title scale.
    /// </summary>
    private readonly Vector2 _connectedFontSize= new Vector2(0.9f,0.9f);
    private readonly Vector2 _disconnectFontSize = new Vector2(0.65f,0.65f);
    private readonly Vector2 _resetFontSize = new Vector2(1.05f, 1.05f);
    /// <summary>
    /// Degrees per second that Update turns Beams about the z axis while they are active.
    /// </summary>
    public float BeamRotationSpeed = 5f;
    public Vector3 TitleConnectedScale = new Vector3(0.8f,0.8f,0.8f);
    public float TitleSizeBig = 1f;
    /// <summary>
    /// DisconnectGooglePlay scales its title by this value and moves the title to
    /// TitleConterYOffset.
    /// </summary>
    public float TitleSizeMedium = 0.8f;
    public float TitleSizeSmall = 0.6f;
    public float TitleConterYOffset = 73f;
    private readonly Vector3 _buttonScaleBig = new Vector3(1.2f,1.2f);
    private readonly Vector2 _tryAgainTextScale = new Vector2(0.7f, 0.7f);

    /// <summary>
    /// Set at the start of Show. ConfirmAction, Close and OnFadedOut read it after the popup is
    /// open.
    /// </summary>
    public PopupType CurrentPopupType { get; private set; }
    /// <summary>
    /// Copies of the initial button positions with x set to 0. They centre a lone button
    /// horizontally and keep its height.
    /// </summary>
    private Vector3 _centralCancelButtonPosition;
    private Vector3 _centralConfirmButtonPosition;
    /// <summary>
    /// Holds the popup's scale. The tween callback overwrites x and y and leaves z as it was at
    /// Initialize.
    /// </summary>
    private Vector3 _currentScale;
    private Vector3 _initialCancelButtonPosition;
    private Vector3 _initialConfirmButtonPosition;
    private Vector3 _initialBigCloseButtonPosition;
    private Vector3 _initialBigCloseButtonScale;
    private Vector3 _initialTitlePosition;
    private Vector3 _initialTextPosition;
    private exBitmapFont _initialTextFont;
    private exBitmapFont _initialTitleFont;
    private ValueToTween _scalingTween;
    private Transform _transform;
    private Transform _beamsTranform;

    /// <summary>
    /// OnPopupClosing fires before the fade-out starts. OnPopupClosed fires after the fade, once
    /// the layout is reset and the base popup is closed.
    /// </summary>
    public Action OnPopupClosing;
    public Action OnPopupClosed;

    /// <summary>
    /// Records the layout as designed in the scene, so it must run before Reset or any Show. It
    /// also reads the login response, so that response has to be loaded first. The Facebook win
    /// amount is formatted only once here; for example, a bonus of 5000 shows "+5,000".
    /// </summary>
    public void Initialize()
    {
        _initialCancelButtonPosition = CancelButton.transform.localPosition;
        _initialConfirmButtonPosition = ConfirmButton.transform.localPosition;
        _initialBigCloseButtonPosition = CloseBigButton.transform.localPosition;
        _initialBigCloseButtonScale = CloseBigButton.transform.localScale;
        _initialTitlePosition = Title.transform.localPosition;
        _initialTextPosition = Text.transform.localPosition;
        _initialTextFont = Text.fontInfo;
        _initialTitleFont = Title.fontInfo;
        _centralCancelButtonPosition = _initialCancelButtonPosition;
        _centralConfirmButtonPosition = _initialConfirmButtonPosition;
        // Only x is zeroed, so the centred buttons keep their designed height and depth.
        _centralCancelButtonPosition.x = 0.0f;
        _centralConfirmButtonPosition.x = 0.0f;
        _transform = transform;
        _currentScale = _transform.localScale;
        _scalingTween = GetComponent <ValueToTween>();
        // Each tween step calls OnScaleTweenValueChanged, which applies the value to the popup's
        // transform.
        _scalingTween.OnValueChanged = OnScaleTweenValueChanged;
        _beamsTranform = Beams.transform;
        FbConnectWinAmount.text = string.Format(AMOUNT_TEXT,
                                                LoginResponseContainer
                                                    .LoginResponse
                                                    .Variables
                                                    .fb_connect_cash_bonus
                                                    .ToString("N0"));
        ConfirmButton.Initialize();
        CancelButton.Initialize();

        // Leaves the popup in the default state that SetMessageType builds on.
        Reset();
    }

    /// <summary>
    /// Scales x and y uniformly and leaves z alone. For example, a tween value of 0.75 gives a
    /// scale of (0.75, 0.75, z).
    /// </summary>
    private void OnScaleTweenValueChanged(float currentValue)
    {
        _currentScale.x = _currentScale.y = currentValue;
        _transform.localScale = _currentScale;
    }

    /// <summary>
    /// Restores the default layout: the recorded fonts, title and text positions, title scale and
    /// big-close-button placement. Title, Text and CloseButton are made visible and every optional
    /// part is hidden. Each SetActive call is guarded by an activeSelf check, so it runs only when
    /// the state actually changes. It does not clear Title.text or Text.text.
    /// </summary>
    private void Reset()
    {
        Text.fontInfo = _initialTextFont;
        Title.fontInfo = _initialTitleFont;
        Title.transform.localPosition = _initialTitlePosition;
        // FacebookConnected, DisconnectGooglePlay and SessionExpired change the title scale, so it
        // is returned to 1 here.
        Title.scale = Vector3.one;
        Text.transform.localPosition = _initialTextPosition;
        CloseBigButton.transform.localPosition = _initialBigCloseButtonPosition;
        CloseBigButton.transform.localScale = _initialBigCloseButtonScale;

        if (SuccessBanner.gameObject.activeSelf)
        {
            SuccessBanner.gameObject.SetActive(false);  
        }
        if (!Title.gameObject.activeSelf)
        {
            Title.gameObject.SetActive(true);
        }
        if(FacebookBanner.gameObject.activeSelf)
        {
            FacebookBanner.gameObject.SetActive(false);  
        } 
        if(Beams.gameObject.activeSelf)
        {
            Beams.SetActive(false);  
        }  
        if(FacebookIcons.gameObject.activeSelf)
        {
            FacebookIcons.gameObject.SetActive(false);   
        } 
        if(!CloseButton.gameObject.activeSelf)
        {
            CloseButton.gameObject.SetActive(true);  
        } 
        if(ConfirmButton.gameObject.activeSelf)
        {
            ConfirmButton.gameObject.SetActive(false);   
        } 
        if(FacebookButton.gameObject.activeSelf)
        {
            FacebookButton.gameObject.SetActive(false);  
        } 
        if(CancelButton.gameObject.activeSelf)
        {
            CancelButton.gameObject.SetActive(false);   
        } 
        if(!Text.gameObject.activeSelf)
        {
            Text.gameObject.SetActive(true);   
        } 
        if(PurchaseContainer.activeSelf)
        {
            PurchaseContainer.SetActive(false);  
        } 
        if(LimitedOffer.activeSelf)
        {
            LimitedOffer.SetActive(false);  
        } 
        if(Amount.gameObject.activeSelf)
        {
            Amount.gameObject.SetActive(false); 
        }
        if(SpinWaitTime.gameObject.activeSelf)
        {
            SpinWaitTime.gameObject.SetActive(false);  
        } 
        if(Icon.gameObject.activeSelf)
        {
            Icon.gameObject.SetActive(false);
        }
        if(RatingPopup.activeSelf)
        {
            RatingPopup.SetActive(false); 
        } 
        if(FinishIslandPopup.gameObject.activeSelf)
            {
                FinishIslandPopup.gameObject.SetActive(false);
            } 
    }

    /// <summary>
    /// Assumes the Reset default state and only turns on or repositions what the chosen type needs.
    /// CloseBigButton is hidden first, so only OutOfCashTheft and SessionExpired show it. Types
    /// without a case here, GetIncentiveOffers and GotVideoLimit, keep the defaults. Both texts are
    /// committed after the switch, whichever case ran.
    /// </summary>
    private void SetMessageType(PopupType popupType, params object[] param)
    {
        CloseBigButton.gameObject.SetActive(false);
        switch (popupType)
        {
            // Shows the banner, the rotating beams, an icon and an amount in place of body text. A
            // single centred YARRR cancel button replaces the small close button.
            case PopupType.PromoCodeSuccess:
                SuccessBanner.gameObject.SetActive(true);
                CloseButton.gameObject.SetActive(false);
                CancelButton.gameObject.SetActive(true);
                Beams.SetActive(true);
                Text.gameObject.SetActive(false);
                Icon.gameObject.SetActive(true);
                Amount.gameObject.SetActive(true);
                Title.text = WON_TITLE;
                Title.transform.localPosition = TitlePositionWithBanner;
                // param[0] must be the amount string and param[1] an int that is converted to
                // PromoType. If either is missing or of another type, the cast or indexing throws.
                string amount = (string) param[0];
                var type = (PromoType) (int) param[1];
                // A PromoType other than Cash or Spins leaves the Amount and Icon styling as it
                // was, but still commits.
                switch (type)
                {
                    case PromoType.Cash:
                        Amount.topColor = CashTextTopColor;
                        Amount.botColor = CashTextBotColor;
                        Amount.outlineColor = CashOutlineColor;
                        Amount.text = string.Format(AMOUNT_TEXT, amount);
                        Amount.transform.localPosition = CashAmountPosition;
                        Amount.scale = CashAmountScale;
                        Icon.SetSprite(CASH_ICON_TEXTURE);
                        Icon.transform.localPosition = CashIconPosition;
                        break;
                    case PromoType.Spins:
                        Amount.topColor = Amount.botColor = SpinTextColor;
                        Amount.outlineColor = SpinOutlineColor;
                        Amount.text = string.Format(AMOUNT_TEXT, amount);
                        Amount.transform.localPosition = SpinAmountPosition;
                        Amount.scale = SpinAmountScale;
                        Icon.SetSprite(SPIN_ICON_TEXTURE);
                        Icon.transform.localPosition = SpinIconPosition;
                        break;
                }
                Amount.Commit();
                CancelButton.ChangeVisual(YARRR_BTN_TEXT,DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _centralCancelButtonPosition;
                // CloseButton is listed as modal even though it was just deactivated above.
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject);
                break;
            // PromoCodeProblem, AlreadyUsed, Tapped, Expired and NonExistant all use the same
            // layout: one centred BACK cancel button and a title and text pair. They differ only
            // in the strings.
            case PopupType.PromoCodeProblem:
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(BACK_BTN_TEXT,DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _centralCancelButtonPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject);
                Title.text = CODE_PROBLEM_TITLE;
                Text.text = CODE_PROBLEM_TEXT;
                break;
            case PopupType.PromoCodeAlreadyUsed:
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(BACK_BTN_TEXT, DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _centralCancelButtonPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject, CancelButton.gameObject);
                Title.text = CODE_USED_TITLE;
                Text.text = CODE_USED_TEXT;
                break;
            // Two-button confirmation: a red RESET confirm and a CANCEL button, both at their
            // designed side positions. Pressing confirm reaches the Reset case in ConfirmAction.
            case PopupType.Reset:
                ConfirmButton.gameObject.SetActive(true);
                ConfirmButton.ChangeVisual(RESET_BTN_TEXT,DynamicButton.ButtonColor.Red,false,_resetFontSize);
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(CANCEL_BTN_TEXT, DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _initialCancelButtonPosition;
                ConfirmButton.transform.localPosition = _initialConfirmButtonPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject, ConfirmButton.gameObject);
                Title.text = RESET_TITLE;
                Text.text = RESET_TEXT;
                break;
            // Advertises the spin reward with the spin icon and "+20". FacebookButton is the
            // action button, and it is registered as modal together with CloseButton.
            case PopupType.ConnectToFacebook:
                Beams.SetActive(true);
                Text.gameObject.SetActive(false);
                Amount.gameObject.SetActive(true);
                FacebookButton.gameObject.SetActive(true);
                Icon.gameObject.SetActive(true);
                Icon.SetSprite(SPIN_ICON_TEXTURE);
                Icon.transform.localPosition = SpinIconPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,FacebookButton.gameObject);
                Title.text = CONNECT_TO_FACEBOOK_TITLE;               
                Amount.topColor = Amount.botColor = SpinTextColor;
                Amount.outlineColor = SpinOutlineColor;
                Amount.text = string.Format(AMOUNT_TEXT, INVITE_FRIEND_SPINS);
                Amount.transform.localPosition = SpinAmountPosition;
                Amount.scale = SpinAmountScale;
                Amount.Commit();
                break;
            // The close button is hidden and only ConfirmButton (COLLECT) is registered as modal,
            // so collecting is the way out of this popup.
            case PopupType.FacebookConnected:
                CloseButton.gameObject.SetActive(false);
                FacebookBanner.gameObject.SetActive(true);
                Beams.SetActive(true);
                FacebookIcons.gameObject.SetActive(true);
                ConfirmButton.gameObject.SetActive(true);
                ConfirmButton.ChangeVisual(COLLECT_BTN_TEXT,DynamicButton.ButtonColor.BlueLight, false, _connectedFontSize);
                ConfirmButton.transform.localPosition = _centralConfirmButtonPosition;
                LegacyInputManager.Instance.SetModal(ConfirmButton.gameObject);
                Text.gameObject.SetActive(false);
                Title.text = WON_TITLE;
                Title.transform.localPosition = TitlePositionWithBanner;
                Title.scale = TitleConnectedScale;
                break;
            // Same two-button layout as Reset, with a Facebook-blue DISCONNECT confirm.
            // ConfirmAction logs this close itself and calls LogOutFacebook.
            case PopupType.FacebookDisconnect:
                ConfirmButton.gameObject.SetActive(true);
                ConfirmButton.ChangeVisual(DISCONNECT_BTN_TEXT, DynamicButton.ButtonColor.BlueFacebook,false,_disconnectFontSize);
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(CANCEL_BTN_TEXT, DynamicButton.ButtonColor.BlueLight);  
                CancelButton.transform.localPosition = _initialCancelButtonPosition;
                ConfirmButton.transform.localPosition = _initialConfirmButtonPosition;            
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject, ConfirmButton.gameObject);
                Title.text = FACEBOOK_DISCONNECT_TITLE;
                Text.text = FACEBOOK_DISCONNECT_TEXT;
                break;
            // PromoCodeTapped shows the same title and text as PromoCodeExpired.
            case PopupType.PromoCodeTapped:
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(BACK_BTN_TEXT,DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _centralCancelButtonPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject);
                Title.text = CODE_EXPIRED_TITLE;
                Text.text = CODE_EXPIRED_TEXT;
                break;
            case PopupType.PromoCodeExpired:
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(BACK_BTN_TEXT,DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _centralCancelButtonPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject);
                Title.text = CODE_EXPIRED_TITLE;
                Text.text = CODE_EXPIRED_TEXT;
                break;
            case PopupType.PromoCodeNonExistant:
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(BACK_BTN_TEXT,DynamicButton.ButtonColor.BlueLight);
                CancelButton.transform.localPosition = _centralCancelButtonPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CancelButton.gameObject);
                Title.text = CODE_PROBLEM_TITLE;
                Text.text = CODE_NONEXISTANT_TEXT;
                break;
                // If the shop is not initialised, only the default title and text layout is shown
                // with an error message, and no purchase UI or countdown is started.
                case PopupType.OutOfSpins:
                if (!ShopManager.Instance.IsInit)
                {
                    Title.text = "Out of spins";
                    Text.text = "An error occured while trying\nto connect to the store, please\nrestart your game to solve this.";
                }
                else
                {
                    Beams.SetActive(true);
                    Text.gameObject.SetActive(false);
                    PurchaseContainer.SetActive(true);
                    LimitedOffer.SetActive(true);
                    SpinWaitTime.gameObject.SetActive(true);
                    Amount.gameObject.SetActive(true);
                    Icon.gameObject.SetActive(true);
                    Icon.SetSprite(SPIN_ICON_TEXTURE);
                    Icon.transform.localPosition = SpinIconPosition;
                    LegacyInputManager.Instance.SetModal(CloseButton.gameObject, PurchaseButton.gameObject);
                     
                    // Calls UpdateNextSpinTime immediately and then every second; Close cancels it
                    // for OutOfSpins.
                    InvokeRepeating("UpdateNextSpinTime",0, 1);

                    Title.text = OUT_OF_SPINS_TITLE;

                    // The first item of the out-of-spins package names the product. The login
                    // response must contain at least one item.
                    var item =
                        LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage
                            .Items[0];
                    string packageId = item.ID;
                    // With no products, break leaves the whole switch. The price and amount are
                    // not set, but the title and text are still committed below.
                    if(ShopManager.Instance.IAPManager.Products.Count == 0)
                    {
                        Debugger.Log("There are no packages defined by IAP manager", Debugger.LogLevelType.Error);
                        break;
                    }
                    // Falls back to the first product key in dictionary enumeration order. For
                    // example, a missing "pack_x" with products {"a", "b"} logs an error and
                    // prices the button from "a".
                    if(!ShopManager.Instance.IAPManager.Products.ContainsKey(packageId))
                    {
                        string repair = new List<string>(ShopManager.Instance.IAPManager.Products.Keys)[0];
                        string message = "LoginResponse specified non-existant out-of-spins package " + packageId
                                         + ", will use " + repair + " instead";
                        Debugger.Log(message, Debugger.LogLevelType.Error);
                        packageId = repair;
                    }

                    ShopProduct product = ShopManager.Instance.IAPManager.Products[packageId];
                    // The button shows the shop's formatted price and currency code for the chosen
                    // product ID.
                    ButtonText.text = string.Format(PRICE_BUTTON_TEXT, ShopManager.Instance.GetFormattedPrice(product.ID),
                                                    ShopManager.Instance.GetCurrencyCode(product.ID));
                    ButtonText.Commit();
                    Amount.topColor = Amount.botColor = SpinTextColor;
                    Amount.outlineColor = SpinOutlineColor;
                    // The amount comes from the package item in the login response, not from the
                    // ShopProduct used for the price.
                    Amount.text = string.Format(AMOUNT_TEXT,
                                                LoginResponseContainer
                                                .LoginResponse
                                                .OutOfSpinsPremiumPackage
                                                .Items[0]
                                                .Amount.ToString("N0"));
                    Amount.transform.localPosition = SpinAmountPosition;
                    Amount.scale = SpinAmountScale;
                    Amount.Commit();
                }
                break;
            // Same shop-initialised guard as OutOfSpins. The price and amount come from the shop's
            // OutOfCashProduct and OutOfCashAmount instead of the login response.
            case PopupType.OutOfCash:
                if (!ShopManager.Instance.IsInit)
                {
                    Title.text = "Out of cash";
                    Text.text = "An error occured while trying\nto connect to the store, please\nrestart your game to solve this.";
                }
                else
                {
                    Beams.SetActive(true);
                    Text.gameObject.SetActive(false);
                    PurchaseContainer.SetActive(true);

                    Icon.gameObject.SetActive(true);
                    Icon.SetSprite(CASH_ICON_TEXTURE);
                    Icon.transform.localPosition = CashIconPosition;
                    LegacyInputManager.Instance.SetModal(CloseButton.gameObject,PurchaseButton.gameObject);

                    Title.text = OUT_OF_CASH_TITLE_1;
                    ButtonText.text = string.Format(PRICE_BUTTON_TEXT, ShopManager.Instance.GetFormattedPrice(ShopManager.Instance.OutOfCashProduct.ID),
                                                    ShopManager.Instance.GetCurrencyCode(ShopManager.Instance.OutOfCashProduct.ID));
                    ButtonText.Commit();
                    Amount.topColor = CashTextTopColor;
                    Amount.botColor = CashTextBotColor;
                    Amount.outlineColor = CashOutlineColor;
                    Amount.gameObject.SetActive(true);
                    Amount.text = string.Format(AMOUNT_TEXT, ShopManager.Instance.OutOfCashAmount.ToString("N0"));
                    Amount.transform.localPosition = CashAmountPosition;
                    Amount.scale = CashAmountScale;
                    Amount.Commit();
                }
                break;
            // Swaps in the theft fonts and positions, shows the skull icon and shows a resized
            // CloseBigButton next to the normal close button. Reset restores the fonts and
            // positions afterwards.
            case PopupType.OutOfCashTheft:
                CloseBigButton.transform.localPosition = OutOfCashTheftButtonPosition;
                CloseBigButton.transform.localScale = OutOfCashTheftButtonScale;
                Text.gameObject.SetActive(true);
                Text.fontInfo = OutOfCashTheftTextFont;
                Title.fontInfo = OutOfCashTheftTitleFont;
                PurchaseContainer.SetActive(false);
                Icon.gameObject.SetActive(true);
                Icon.SetSprite(OUT_OF_CASH_THEFT_TEXTURE);
                Icon.transform.localPosition = OutOfCashTheftIconPosition;
                LegacyInputManager.Instance.SetModal(CloseButton.gameObject,CloseBigButton.gameObject);
                
                Title.text = OUT_OF_CASH_THEFT_TITLE;
                Title.transform.localPosition = OutOfCashTheftTitlePosition;

                Text.transform.localPosition = OutOfCashTheftTextPosition;

                CloseButton.gameObject.SetActive(true);
                CloseBigButton.gameObject.SetActive(true);

                // param[0] may be null or a non-NewsItem. If the item, its ByWhom or its StealData
                // is missing, the text falls back to "Someone" or 0, for example "Someone just
                // stole $0 from you!". The params array itself must still contain at least one
                // element.
                NewsItem newsItem = param[0] as NewsItem;
                string whoName = newsItem != null && newsItem.ByWhom != null ? newsItem.ByWhom.Name : "Someone";
                int whatAmount = newsItem != null && newsItem.StealData != null ? newsItem.StealData.StolenAmount : 0;
                Text.text = string.Format(OUT_OF_CASH_THEFT_TEXT, whoName, whatAmount);
                Text.textAlign = exSpriteFont.TextAlign.Center;
                break;
            // The shared title and text are hidden, and the RatingPopup child provides all the
            // content after its own Reset.
            case PopupType.Rating:
                Title.gameObject.SetActive(false );
                RatingPopup.SetActive(true);
                Text.gameObject.SetActive(false);
                RatingPopup.GetComponent<RatingPopup>().Reset();
            break;
                
            // Hides the title, text and close button and lets FinishIslandPopup.Show supply the
            // content over the rotating beams.
            case PopupType.FinishIslandReward:
                Title.gameObject.SetActive(false );
                    FinishIslandPopup.Show();
            Text.gameObject.SetActive(false);
                    CloseButton.gameObject.SetActive(false);
                    Beams.SetActive(true);
            break;
            // The title string carries the whole question, so the body text is hidden. No SetModal
            // call is made for this type.
            case PopupType.DisconnectGooglePlay:
                Text.gameObject.SetActive(false);
                Title.text = DISCONNECT_GOOGLE_PLAY;
                Title.scale = Vector3.one*TitleSizeMedium;
                Title.transform.SetPositionY(TitleConterYOffset, true);
                ConfirmButton.gameObject.SetActive(true);
                ConfirmButton.ChangeVisual(DISCONNECT_BTN_TEXT, DynamicButton.ButtonColor.Red, false,_disconnectFontSize);
                ConfirmButton.transform.localPosition = _initialConfirmButtonPosition;
                CancelButton.gameObject.SetActive(true);
                CancelButton.ChangeVisual(CANCEL_BTN_TEXT, DynamicButton.ButtonColor.Green, false, _disconnectFontSize);
                CancelButton.transform.localPosition = _initialCancelButtonPosition;
                break;
            // The small close button is hidden. The big button becomes a green TRY AGAIN with
            // "ConfirmAction" assigned to its Function, so this type's only button leads to the
            // SessionExpired case there, which calls Relogin.
            case PopupType.SessionExpired:
                Title.gameObject.SetActive(true);
                Title.text = SESSION_EXPIRED_TITLE;
                Title.scale = _connectedFontSize;
                Text.gameObject.SetActive(true);
                Text.text = SESSION_EXPIRED_TEXT;
                Text.scale = Vector3.one;
                CloseButton.gameObject.SetActive(false);
                CloseBigButton.gameObject.SetActive(true);
                CloseBigButton.ChangeVisual(SESSION_EXPIRED_BUTTON, DynamicButton.ButtonColor.Green, false,_tryAgainTextScale, _buttonScaleBig);
                CloseBigButton.Function = "ConfirmAction";
                break;
        }
        Text.Commit();
        Title.Commit();
    }

    protected override void SetModals()
    {
        //THis is not used here
    }

    /// <summary>
    /// Close requests are ignored while the popup is not open. Otherwise the popup closes with the
    /// PopupClosed analytics tag.
    /// </summary>
    protected override bool GotCloseEvent()
    {
        if (!IsOpen)
        {
            return false;
        }
        Close(AnalyticsManager.ExtraData.PopupClosed);
        return true;
    }
    
    /// <summary>
    /// Must be run as a coroutine. The order is: record the type, log the open, activate the object
    /// and wait to the end of a frame if it was inactive, run the base show, wait for the fade-in,
    /// then fill in the content and scale it from 0.5 to 1 over 0.2 seconds. Because the content is
    /// applied after the fade-in, CurrentPopupType changes before the layout does. param is passed
    /// to SetMessageType unchanged.
    /// </summary>
    public IEnumerator Show(PopupType popupType, bool disableInput, float showTime = -1, params object[] param)
    {
        CurrentPopupType = popupType;
        AnalyticsManager.LogPopupOpened(CurrentPopupType);
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        yield return BaseShowCaller(disableInput, showTime);
        yield return StartCoroutine(FadingObject.FadeIn());
        SetMessageType(popupType, param);
        _scalingTween.Play(0.5f, 1f, 0.2f);
        // Any exception from the trace logger is swallowed, so logging cannot stop a popup that is
        // already shown.
        try
        {
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Opening message popup of type: {0}", popupType),"Main");
        }
        catch
        {
        }
    }


    /// <summary>
    /// Starts base.Show as its own coroutine from a normal method, so the iterator in Show only
    /// yields the returned Coroutine.
    /// </summary>
    private Coroutine BaseShowCaller(bool disableInput, float showTime)
    {
        return StartCoroutine(base.Show(disableInput, showTime));
    }

    /// <summary>
    /// Runs the confirm action for the current type. The analytics tag defaults to Error and is
    /// only replaced for Reset, ConnectToFacebook and OutOfCash, so FinishIslandReward,
    /// DisconnectGooglePlay and SessionExpired close with Error. FacebookDisconnect and OutOfSpins
    /// return without calling Close.
    /// </summary>
    public void ConfirmAction()
    {
        AnalyticsManager.ExtraData analytics = AnalyticsManager.ExtraData.Error;
        switch (CurrentPopupType)
        {
            case PopupType.Reset:
                analytics = AnalyticsManager.ExtraData.ResetPlayer;
                CKMClient.Instance.Cheat(GUIManager.Instance.ResetPlayerCallback);
                break;
            case PopupType.ConnectToFacebook:
                analytics = AnalyticsManager.ExtraData.ConnectToFb;
                GUIManager.Instance.ConnectToFacebook(true, AnalyticsManager.ExtraData.ConnectToFbPopup);
                break;
            case PopupType.FacebookDisconnect:
                // Logs the close here because the early return below skips Close and its logging.
                AnalyticsManager.LogPopupClosed(CurrentPopupType, AnalyticsManager.ExtraData.DisconnectFromFb);
                GUIManager.Instance.LogOutFacebook();
                return;
            case PopupType.OutOfSpins:
                GUIManager.Instance.BuyOutOfSpinsItem();
                return; //Logging it is done via callback
            case PopupType.OutOfCash:
                analytics = AnalyticsManager.ExtraData.BuyCash;
                GUIManager.Instance.BuyCash();
                break;
                case PopupType.FinishIslandReward:
                break;
            case PopupType.DisconnectGooglePlay:
                SettingsMenu.Instance.DisconnectFromGooglePlay();
                break;
            case PopupType.SessionExpired:
                GameManager.Instance.Relogin();
                break;
        }
        Close(analytics);
    }

    /// <summary>
    /// Logs the close with the given tag. For OutOfSpins it stops the countdown and notifies the
    /// tutorial. If the player is logged in to Facebook, has not bought spins and has not invited
    /// everyone, it starts the invite popup. If the player is logged out and has not bought spins,
    /// it resets, clears the modal and closes the base popup right away. In every case it then
    /// raises OnPopupClosing and fades out, ending in OnFadedOut.
    /// </summary>
    public void Close(AnalyticsManager.ExtraData actionTaken)
    {
        AnalyticsManager.LogPopupClosed(CurrentPopupType, actionTaken);

        if (CurrentPopupType == PopupType.OutOfSpins)
        {
            CancelInvoke("UpdateNextSpinTime");
            TutorialManager.Instance.OnSpinsPopupClosed();

            if (FacebookProxy.Instance.IsLoggedIn)
            {
                if (actionTaken != AnalyticsManager.ExtraData.BuySpins && !InvitePopup.Instance.DidInviteAll)
                {
                    StartCoroutine(InvitePopup.Instance.Show(AnalyticsManager.ExtraData.OutOfSpinsPopup, true));
                }
            }
            else
            {
                if (actionTaken != AnalyticsManager.ExtraData.BuySpins)
                {
                    Reset();
                    LegacyInputManager.Instance.ClearModal();
                    base.Close();
                }
            }
        }

        if (OnPopupClosing != null)
        {
            OnPopupClosing();
        }
        FadingObject.FadeOut(OnFadedOut, true);
    }

    /// <summary>
    /// Runs when the fade-out ends. It restores the default layout, closes the base popup and
    /// raises OnPopupClosed. Then it chooses what comes next: the Facebook connect popup after an
    /// out-of-spins popup while logged out, and otherwise the queued popups.
    /// </summary>
    private void OnFadedOut()
    {
        Reset();
        base.Close();
        if (OnPopupClosed != null)
        {
            OnPopupClosed();
        }
        if(CurrentPopupType == PopupType.OutOfSpins && !FacebookProxy.Instance.IsLoggedIn)
        {
            GUIManager.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect); 
        }
        else
        {
            GUIManager.Instance.ShowQueuedPopups();
        }
    }

    /// <summary>
    /// Uses only the Minutes and Seconds components of the remaining time. For example, 0:02 closes
    /// the popup as canceled, while 4:07 shows "or wait 4:07 minutes". The text is still updated on
    /// the call that closes.
    /// </summary>
    private void UpdateNextSpinTime()
    {
        TimeSpan timeSpan = GameManager.Instance.NextSpinTime;
        if (timeSpan.Minutes == 0 && timeSpan.Seconds < 3)
        {
            Close(AnalyticsManager.ExtraData.PopupCanceled);
        }
        SpinWaitTime.text = String.Format(WAIT_UNFORMATTED, timeSpan.Minutes, timeSpan.Seconds);
    }

    /// <summary>
    /// Closes with the PopupCanceled tag, which Close treats like any tag other than BuySpins.
    /// </summary>
    private void CancelClicked()
    {
        Close(AnalyticsManager.ExtraData.PopupCanceled);
    }

    /// <summary>
    /// Closes with the PopupClosed tag, the same tag that GotCloseEvent uses.
    /// </summary>
    private void CloseClicked()
    {
        Close(AnalyticsManager.ExtraData.PopupClosed);
    }

    /// <summary>
    /// Runs the base update, then spins the beams. At the default 5 degrees per second and 60
    /// frames per second, that is about 0.083 degrees per frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (Beams.activeSelf)
        {
            _beamsTranform.Rotate(0, 0, BeamRotationSpeed*Time.deltaTime);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Every value is numbered explicitly. GetIncentiveOffers and GotVideoLimit have no case in
    /// SetMessageType or ConfirmAction.
    /// </summary>
    public enum PopupType
    {
        PromoCodeSuccess = 0,
        PromoCodeProblem = 1,
        PromoCodeAlreadyUsed = 2,
        Reset = 3,
        ConnectToFacebook = 4,
        FacebookConnected = 5,
        FacebookDisconnect = 6,
        PromoCodeNonExistant = 7,
        PromoCodeTapped = 8,
        PromoCodeExpired = 9,
        OutOfCash = 10,
        OutOfCashTheft = 11,
        OutOfSpins = 12,
        Rating = 13,
        FinishIslandReward = 14,
        DisconnectGooglePlay = 15,
        GetIncentiveOffers = 16,
        SessionExpired = 17,
        GotVideoLimit = 18
    }
}
