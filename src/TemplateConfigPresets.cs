/*
 * A static factory that builds TemplatePopupConfig objects for the login, connection, update and
 * tutorial popups. Each method fills a new config with text, visibility and click callbacks keyed
 * by element name, and marks which buttons close the popup. These names must match the ElementName
 * values of the TemplatePopupElements in the matching prefab, or the settings are silently
 * skipped. Callbacks point back into the passed GameMidLoad or Preloader, so those objects must
 * outlive the popup. RetryConnection also uses the config's apply hook to start a countdown once
 * the popup exists.
 */
using System.Collections;
using UnityEngine;
using TemplatePopup;

public static class TemplateConfigPresets {
    public const string CANT_CONNECT = "CAN'T CONNECT";

    private const string SAVED_FB_LOGIN_TITLE = "FACEBOOK ALERT!";
    private const string SAVED_GP_LOGIN_TITLE = "GOOGLE PLAY ALERT!";
    private const string SAVED_GC_LOGIN_TITLE = "GAME CENTER ALERT!";
    private const string SAVED_LOGIN_TEXT = "Do you want to continue\n{0}'s game\nwith {1} stars?";
    private const string SAVED_LOGIN_TEXT_NO_NAME = "Do you want to continue\nyour old game\nwith {0} stars?";

    private const string CONFIRM_BTN_TXT = "OKAY";
    private const string CANCEL_BTN_TXT = "CANCEL";
    private const string UPDATE_BTN_TXT = "UPDATE";
    
    private const string UPDATE_CLIENT_TITLE = "UPDATE THE GAME";
    private const string UPDATE_CLIENT_TEXT = "Update to the latest version of the\ngame to get the newest features!";

    private const string CANT_CONNECT_TITLE = CANT_CONNECT;
    private const string CANT_CONNECT_TEXT = "We can't connect to the network.\nPlease check your network\nconnection and try again.";
    private const string CANT_CONNECT_BTN_TXT = "TRY AGAIN";

    private const string GC_ERROR_TEXT = "Please make sure\nGame Center is on and\nrestart your game";
    private const string GC_ERROR_BTN_READ = "READ MORE";

    private const string GAME_CONFLICT_NAME_TEMPLATE = "Name: {0}";
    private const string GAME_CONFLICT_STARS_TEMPLATE = "Stars: {0}";

    /// <summary>
    /// This builds a lowercase #rrggbb string for a rich-text color tag by scaling each 0–1 channel
    /// to 0–255 and truncating. For example, (1, 0.5, 0) gives #ff7f00. Alpha is ignored.
    /// </summary>
    static string ColorToHexStr(Color c) {
        return string.Format("#{0:x2}{1:x2}{2:x2}",
         (int)(255F * c.r),
         (int)(255F * c.g),
         (int)(255F * c.b));        
    }

    public static TemplatePopupConfig AutoSpinTutorialPopup(bool isFeatureLocked, int minIslandLevel, int holdSeconds) {
        var config = new TemplatePopupConfig();

        // The same seconds text goes to both content variants, because only one of them is made
        // visible below.
        config.SetText("OnContentSecondsText", holdSeconds.ToString());
        config.SetText("OffContentSecondsText", holdSeconds.ToString());

        config.SetVisible("FeatureOnContent", !isFeatureLocked);
        config.SetVisible("FeatureOffContent", isFeatureLocked);

        config.SetClickToClose("OkButton");
        config.SetClickToClose("CloseButton");

        // For example, a minIslandLevel of 4 gives "Unlock on Island 4".
        config.SetText("OffFooterText", string.Format("Unlock on Island {0}", minIslandLevel));

        return config;
    } 

    public static TemplatePopupConfig LoginControls(GameMidLoad gameMidLoad, Color playerNameColor) {
        var playerName = SaveManager.RegularUserName;

        var config = new TemplatePopupConfig();

        // With no saved user name, the title element keeps its prefab text.
        if (!string.IsNullOrEmpty(playerName)) {
            // The name is wrapped in a Unity rich-text color tag, so the title text component must
            // support rich text for the color to show.
            var playerNameStr = string.Format("Continue as  <color={0}>{1}</color>", 
                ColorToHexStr(playerNameColor), playerName);
            config.SetText("PlayContainerTitle", playerNameStr);
        }

        config.SetOnClick("PlayButton", gameMidLoad.ClickedPlay);
        config.SetOnClick("LoginButton", gameMidLoad.ClickedFB);

        config.SetClickToClose("LoginButton");
        config.SetClickToClose("PlayButton");

        return config;
    }

    public static TemplatePopupConfig GetWebFBConnectionFail() {
        var config = new TemplatePopupConfig();

        config.SetText("TitleText", CANT_CONNECT_TITLE);
        config.SetText("ContentText", CANT_CONNECT_TEXT);

        config.SetClickToClose("TryAgainButton");

        return config;
    }

    public static TemplatePopupConfig GetUpdateClient() {
        var config = new TemplatePopupConfig();
        
        // OkButton is not marked click-to-close, so this popup stays open after the store is
        // opened.
        config.SetOnClick("OkButton", ExternalLinkManager.OpenAppInStore);

        return config;
    }

    public static TemplatePopupConfig GameSaveConflict(GameMidLoad gameMidLoad) {
        var config = new TemplatePopupConfig();
        
        config.SetText("Line1Text", string.Format(GAME_CONFLICT_NAME_TEMPLATE, SaveManager.HighestLoginUserName));
        config.SetText("Line2Text", string.Format(GAME_CONFLICT_STARS_TEMPLATE, SaveManager.HighestLoginRank));
        config.SetOnClick("OkButton", gameMidLoad.ContinueSavedGame);
        config.SetOnClick("CancelButton", gameMidLoad.StartNewGame);

        config.SetClickToClose("OkButton");
        config.SetClickToClose("CancelButton");

        return config;
    }

    public static TemplatePopupConfig UpdateClient(GameMidLoad gameMidLoad) {
        var config = new TemplatePopupConfig();

        config.SetOnClick("OkButton", gameMidLoad.UpdateClientClicked);

        config.SetClickToClose("OkButton");

        return config;
    }
    

    public static TemplatePopupConfig GameCenterError(GameMidLoad gameMidLoad) {
        var config = new TemplatePopupConfig();

        config.SetOnClick("ReadMoreButton", gameMidLoad.ReadMorePressed);
        config.SetOnClick("CancelButton", gameMidLoad.CanceledGameCenter);

        config.SetClickToClose("ReadMoreButton");
        config.SetClickToClose("CancelButton");    

        return config;
    }

    public static TemplatePopupConfig FBConnectError(GameMidLoad gameMidLoad, bool hasCancelButton) {
        var config = new TemplatePopupConfig();
        
        config.SetOnClick("ConnectButton", gameMidLoad.ClickedFB);
        config.SetClickToClose("ConnectButton");    

        // Without a cancel button, the connect button is the only way out of the popup.
        if (hasCancelButton) {
            config.SetOnClick("CancelButton", gameMidLoad.ShowLoginControlButtons);
            config.SetClickToClose("CancelButton");    
        }

        return config;
    }

    public static TemplatePopupConfig RetryConnection(Preloader preloader, int secondsTimeout = 0) {
        // This work needs the live popup, so it runs from the apply hook. A timeout of 0 hides the
        // overlay at once; any other value starts a countdown on the preloader, which must be
        // active to run the coroutine.
        System.Action<TemplatePopupTemplate> onApply = popup => {
            if (secondsTimeout == 0) {
                popup.GetElement("TimeoutOverlay").SetVisible(false);
            } else {
                preloader.StartCoroutine(TimeoutCountdownCoro(
                    popup, "TimeoutText", "TimeoutOverlay", secondsTimeout));
            }
        };

        var config = new TemplatePopupConfig(onApply);

        config.SetOnClick("OkButton", preloader.TryReconnectingToServer);
        config.SetClickToClose("OkButton");    

        return config;
    }

    static IEnumerator TimeoutCountdownCoro(TemplatePopupTemplate popup, 
        string timeoutTextElementName, string timeoutOverlayElementName, int secondsTimeout) {
        
        // The countdown is based on Time.time, so it follows scaled game time and stalls when
        // timeScale is 0.
        float startTime = Time.time;
        float remainingTime = secondsTimeout;

        // The remaining time is shown before it is recomputed, so a timeout of 90 first shows
        // 01:30. TimeSpan.Seconds truncates, so 89.6 s shows 01:29, and minutes past 59 wrap
        // because hours are not shown.
        while (remainingTime > 0) {
            var remainingTimespan = System.TimeSpan.FromSeconds(remainingTime);
            var formattedTime = string.Format("{0:D2}:{1:D2}", remainingTimespan.Minutes, remainingTimespan.Seconds);
            popup.GetElement(timeoutTextElementName).SetText(formattedTime);

            remainingTime = secondsTimeout - (Time.time - startTime);
            yield return new WaitForEndOfFrame(); // Refs: https://stackoverflow.com/a/35934567
        }

        // When the time runs out, the overlay is hidden, which uncovers the popup's buttons.
        popup.GetElement(timeoutOverlayElementName).SetVisible(false);
    }
}
