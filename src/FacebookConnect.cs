/*
 * Shows a Facebook popup in one of three layouts: an offer to connect, an offer to invite friends,
 * or a success screen after connecting. Show stores the chosen layout and activates the object for
 * a frame if it was inactive. It then fills every text from the login response's bonus variables
 * through SetContents, waits until no dark background is visible, and starts the base Popup show.
 * The stored layout is read again when closing. There only the Connected layout notifies the
 * tutorial, and the fade-out ends by deactivating the object, so the next Show starts from an
 * inactive object again.
 */
using UnityEngine;
using System.Collections;
using PirateKings.Input;

public class FacebookConnect : FadingPopup
{
    /// <summary>
    /// Chooses the layout SetContents builds: Connect and Invite differ only in ribbon sprite and
    /// title, while Connected rearranges the whole popup.
    /// </summary>
    public enum ConnectPopupType
    {
        Connect,
        Invite,
        Connected,
    }

    private const string CONNECT_TITLE_TEXT = "CONNECT AND WIN";
    private const string INVITE_TITLE_TEXT = "INVITE FRIENDS";
    private const string CONNECTED_TITLE = "SUCCESS!";
    private const string SPIN_REWARD_TEXT = "Get {0} spins!";
    private const string STAR_REWARD_TEXT = "Get {0} stars!";
    /// <summary>
    /// The cash value reaches this format already as a string built with "N0", so it shows as
    /// passed, e.g. 5000 becomes "5,000" and the text "Get $5,000!".
    /// </summary>
    private const string CASH_REWARD_TEXT = "Get ${0:n0}!";

    private const string SPIN_REWARD_RECEIVED = "{0} Spins added!";
    private const string STAR_REWARD_RECEIVED = "{0} Stars added!";
    private const string CASH_REWARD_RECEIVED = "${0:n0} added!";

    private const string GAME_SAVED = "Game saved!";

    private const string BLUE_RIBBON_SPRITE = "ribbon-blue-FB";
    private const string GREEN_RIBBON_SPRITE = "ribbon-green";

    private const string PLAY_BTN_TXT = "PLAY";
    /// <summary>
    /// Applied to the title only in the Connected layout, shrinking it to 90% of its unscaled size.
    /// </summary>
    private const float CONNECTED_TITLE_SIZE = 0.9f;

    public exSpriteFont TitleText;
    public tk2dSprite TitleRibbon;

    public GameObject Background;

    public tk2dSprite PirateBottleImage;
    public exSpriteFont BottleLabelSpins;

    public exSpriteFont ConnectedText;
    public exSpriteFont SpinRewardText;
    public exSpriteFont StarRewardText;
    public exSpriteFont CashRewardText;

    public exSpriteFont GameSaveText;

    public DynamicButton FacebookButton;
    public DynamicButton PlayButton;

    public exSpriteFont Disclaimer;

    /// <summary>
    /// These three transforms are layout templates: in the Connected layout their local positions,
    /// and for the background also the scale, are copied onto the ribbon, background and the popup
    /// itself.
    /// </summary>
    public Transform ConnectedBgTransform;
    public Transform ConnectedRibbonTransform;
    public Transform ConnectedPopupTransform;

    /// <summary>
    /// Written by Show before SetContents reads it, and read again by ClosePopup to decide whether
    /// the tutorial is notified.
    /// </summary>
    private ConnectPopupType _type;

    /// <summary>
    /// Returns without showing anything if SetContents rejects the type, leaving the object
    /// deactivated.
    /// </summary>
    public IEnumerator Show(ConnectPopupType type)
    {
        _type = type;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true); // need this to enable the "WaitForEndOfFrame"
            yield return new WaitForEndOfFrame();
        }

        if (!SetContents())
        {
            gameObject.SetActive(false);
            yield break; // don't do anything if an error occurred
        }

        // Polls every frame while some dark background is up, so this popup waits for the previous
        // popup to finish closing before bringing up its own background.
        while (DarkBackgrounds.Instance.IsVisible)
            yield return new WaitForEndOfFrame(); // wait for the last background to be closed

        // The base show runs as a separate coroutine, so this coroutine ends without waiting for
        // it.
        CallBaseShow();
    }

    private bool SetContents()
    {
        // The three bonus values come from the login response, which must be loaded before Show
        // runs.
        var spins = LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString();
        var cash = LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus.ToString("N0");
        var stars = LoginResponseContainer.LoginResponse.Variables.fb_connect_rank_point_bonus.ToString();

        // The offer wording is written for every type first; the Connected case overwrites these
        // three texts with the "added" wording.
        SpinRewardText.text = string.Format(SPIN_REWARD_TEXT, spins);
        StarRewardText.text = string.Format(STAR_REWARD_TEXT, stars);
        CashRewardText.text = string.Format(CASH_REWARD_TEXT, cash);

        switch (_type)
        {
            case ConnectPopupType.Connect:
                TitleRibbon.SetSprite(BLUE_RIBBON_SPRITE);
                TitleText.text = CONNECT_TITLE_TEXT;
                PirateBottleImage.gameObject.SetActive(true);
                BottleLabelSpins.text = spins;
                BottleLabelSpins.Commit();
                break;
            case ConnectPopupType.Invite:
                TitleRibbon.SetSprite(GREEN_RIBBON_SPRITE);
                TitleText.text = INVITE_TITLE_TEXT;
                PirateBottleImage.gameObject.SetActive(true);
                BottleLabelSpins.text = spins;
                BottleLabelSpins.Commit();
                break;
            case ConnectPopupType.Connected:
                TitleText.text = CONNECTED_TITLE;
                // Shrinks the title to 0.9 scale and centers it horizontally for the success
                // layout.
                TitleText.scale = Vector2.one * CONNECTED_TITLE_SIZE;
                TitleText.transform.SetPositionX(0, true);
                SpinRewardText.text = string.Format(SPIN_REWARD_RECEIVED, spins);
                StarRewardText.text = string.Format(STAR_REWARD_RECEIVED, stars);
                CashRewardText.text = string.Format(CASH_REWARD_RECEIVED, cash);
                GameSaveText.text = GAME_SAVED;
                GameSaveText.Commit();

                FacebookButton.gameObject.SetActive(false);
                PlayButton.gameObject.SetActive(true);

                // Moves ribbon, background and popup to the positions held by the template
                // transforms.
                TitleRibbon.transform.localPosition = ConnectedRibbonTransform.localPosition;
                Background.transform.localPosition = ConnectedBgTransform.localPosition;
                Background.transform.localScale = ConnectedBgTransform.localScale;
                transform.localPosition = ConnectedPopupTransform.localPosition;

                Disclaimer.gameObject.SetActive(false);
                PirateBottleImage.gameObject.SetActive(false);
                ConnectedText.gameObject.SetActive(true);               
                break;
            default:
                // Only reachable with an integer cast to the enum outside its three values;
                // returning false makes Show deactivate the popup.
                Debugger.Log("Nonexistant popup type sent", Debugger.LogLevelType.Error);
                return false; // unknown type
        }

        // Commit rebuilds the text meshes after the changes above; BottleLabelSpins and
        // GameSaveText are committed inside their own cases.
        TitleText.Commit();
        SpinRewardText.Commit();
        StarRewardText.Commit();
        CashRewardText.Commit();

        return true;
    }

    protected override void SetModals()
    {
        // Replaces the base modal set, which holds only the close button, so the Facebook and Play
        // buttons also take input.
        LegacyInputManager.Instance.SetModal(CloseButton.gameObject, FacebookButton.gameObject, PlayButton.gameObject);
    }

    private void CallBaseShow()
    {
        StartCoroutine(base.Show());
    }

    private void ConnectClicked()
    {
        // The connect request is started and the popup closes at once, without waiting for the
        // result.
        GUIManager.Instance.ConnectToFacebook(true, AnalyticsManager.ExtraData.ConnectToFbPopup);

        ClosePopup();
    }

    private void CloseClicked()
    {
        ClosePopup();
    }

    private void ClosePopup()
    {
        // Only closing the success layout reports to the tutorial that the spins popup closed.
        if (_type == ConnectPopupType.Connected)
        {
            TutorialManager.Instance.OnSpinsPopupClosed();
        }
        
        // The fade callback deactivates the object, which is why Show checks activeSelf and waits
        // a frame before filling contents.
        Close(OnDoneFading);
    }

    private void OnDoneFading()
    {
        gameObject.SetActive(false);
    }
}
