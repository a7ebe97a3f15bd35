/*
 * Shows a paytable popup whose eight rows list prize amounts. On Start, UpdateContent reads the
 * Facebook login state once and picks one of two amount sets. It also shows or hides the connect
 * button and banner, and moves the content and chest message to matching positions. Show activates
 * the object if needed, logs an analytics event, then starts the base show. Every close path goes
 * through InnerClose, which restores the camera and main-screen UI before the base close runs.
 */
using System;
using System.Collections;
using MideRel.Utils;
using UnityEngine;

public class PaytablePopup : FadingPopup
{
    /// <summary>
    /// N0 adds the current culture's group separators and no decimals, so 5000000 becomes
    /// "$5,000,000" under en-US.
    /// </summary>
    private const string TEXT_FORMAT = "${0:N0}";
    /// <summary>
    /// When logged out, Prize1–Prize8 fill rows one to eight in order. When logged in, only Prize3,
    /// Prize5 and Prize6 are reused, on rows four, six and seven; the other rows get literal
    /// amounts.
    /// </summary>
    private const int Prize1 = 5000000;
    private const int Prize2 = 750000;
    private const int Prize3 = 500000;
    private const int Prize4 = 250000;
    private const int Prize5 = 100000;
    private const int Prize6 = 50000;
    private const int Prize7 = 25000;
    private const int Prize8 = 10000;
    
    [SerializeField]
    private PaytableCheat _paytableCheat;

    public Transform ContentContainer;								//!< Object which holds the paytable content, we will reposition this when we login and logout so that everything fits
    public Transform ChestMessage;									//!< Object which holds the chest text, we will reposition this when we login and logout so that everything fits
    public UIButton FacebookButton;									//!< Facebook connect button
    public GameObject FacebookBanner;								//!< Facebook connect banner
    public exSpriteFont Text1;										//!< First row text
    public exSpriteFont Text2;										//!< Second row text
    public exSpriteFont Text3;										//!< Third row text
    public exSpriteFont Text4;										//!< Fourth row text
    public exSpriteFont Text5;										//!< Fifth row text
    public exSpriteFont Text6;										//!< Sixth row text
    public exSpriteFont Text7;										//!< Seventh row text
    public exSpriteFont Text8;										//!< Eighth row text

    /// <summary>
    /// The plain positions are used when logged out and the Connected ones when logged in. Both are
    /// applied as local positions.
    /// </summary>
    public Vector3 ContentPosition = new Vector3(0, 18.16943f, 0);
    public Vector3 ContentPositionConnected = new Vector3(0, -6.076172f, 0);
    public Vector3 ChestMessagePosition = new Vector3(-174.9917f, -260.0557f, -1f);
    public Vector3 ChestMessagePositionConnected = new Vector3(-174.9917f, -277.9585f, -1f);

    protected override void Start()
    {
        base.Start();
        UpdateContent();
    }

    protected override bool GotCloseEvent()
    {
        // An event that arrives while the popup is closed is reported as unhandled. Otherwise the
        // popup closes and the event is reported as handled.
        if (!IsOpen)
        {
            return false;
        }

        InnerClose();
        return true;
    }

    /// <summary>
    /// Puts the main screen back: camera to the origin, token countdown, buy button, side,
    /// top-right and navigation menus. Then runs the base close with the given callback.
    /// </summary>
    private void InnerClose(Action callback = null)
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.PaytableZoom, false);
        JellySingletonHolder<CameraManager, CameraManager>.Instance.MoveCameraToPosition(Vector3.zero);

        // This coroutine runs on the popup rather than on TokenCountdown, so Unity stops it if
        // this GameObject is deactivated or destroyed before it finishes.
        StartCoroutine(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Show());
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();
        // The base close runs only after the main-screen UI has been restored. The optional
        // callback is forwarded to it unchanged.
        base.Close(callback);
    }

    public override void Close()
    {
        InnerClose();
    }

    /// <summary>
    /// The callback is handed to InnerClose, which passes it to the base close.
    /// </summary>
    public override void Close(Action callback = null)
    {
        InnerClose(callback);
    }

    protected override void SetModals()
    {
        // Modal input is limited to the inherited close button, the Facebook button and any cheat
        // buttons.
        var modals = new System.Collections.Generic.List<GameObject>{ CloseButton.gameObject, FacebookButton.gameObject };
        // The cheat component is optional; without it, only the two buttons are modal.
        if (_paytableCheat != null)
        {
            modals.AddRange(_paytableCheat.CheatButtons);
        }
        JellySingletonHolder<PirateKings.Input.LegacyInputManager, PirateKings.Input.LegacyInputManager>.Instance.SetModal(modals.ToArray());
    }

    private void UpdateContent()
    {
        // Login state is read only here. UpdateContent is private and called only from Start, so
        // logging in or out later leaves the rows and positions unchanged.
        if (JBSingleton<FacebookProxy>.Instance.IsLoggedIn)
        {
            FacebookButton.gameObject.SetActive(false);
            FacebookBanner.SetActive(false);
            Text1.text = string.Format(TEXT_FORMAT, 10000000);
            Text2.text = string.Format(TEXT_FORMAT, 1500000);
            Text3.text = string.Format(TEXT_FORMAT, 1000000);
            Text4.text = string.Format(TEXT_FORMAT, Prize3);
            Text5.text = string.Format(TEXT_FORMAT, 200000);
            Text6.text = string.Format(TEXT_FORMAT, Prize5);
            Text7.text = string.Format(TEXT_FORMAT, Prize6);
            Text8.text = string.Format(TEXT_FORMAT, 20000);
            ContentContainer.localPosition = ContentPositionConnected;
            ChestMessage.localPosition = ChestMessagePositionConnected;
        }
        else
        {
            FacebookButton.gameObject.SetActive(true);
            FacebookBanner.SetActive(true);
            Text1.text = string.Format(TEXT_FORMAT, Prize1);
            Text2.text = string.Format(TEXT_FORMAT, Prize2);
            Text3.text = string.Format(TEXT_FORMAT, Prize3);
            Text4.text = string.Format(TEXT_FORMAT, Prize4);
            Text5.text = string.Format(TEXT_FORMAT, Prize5);
            Text6.text = string.Format(TEXT_FORMAT, Prize6);
            Text7.text = string.Format(TEXT_FORMAT, Prize7);
            Text8.text = string.Format(TEXT_FORMAT, Prize8);
            ContentContainer.localPosition = ContentPosition;
            ChestMessage.localPosition = ChestMessagePosition;
        }
        // Each label is committed after its text is set in either branch. Dropping these calls
        // would affect all eight rows in both states.
        Text1.Commit();
        Text2.Commit();
        Text3.Commit();
        Text4.Commit();
        Text5.Commit();
        Text6.Commit();
        Text7.Commit();
        Text8.Commit();
    }

    public override IEnumerator Show(bool disableInput = false, float showTime = -1, Action callback = null)
    {
        // An inactive popup is activated and given until the end of the frame before the analytics
        // event and the base show.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Daily_Bonus_Open_PayTable, false);
        BaseShowCaller(disableInput, showTime, callback);
    }

    private void BaseShowCaller(bool disableInput, float showTime = -1, Action callback = null)
    {
        // The base show runs as its own coroutine on this popup, so the overriding Show returns
        // without waiting for it to finish.
        StartCoroutine(base.Show(disableInput, showTime, callback));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
