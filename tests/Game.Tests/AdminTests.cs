/*
 * Drives the admin panels by taps and checks both the screen and the singletons behind it: the
 * prelogin panel's server choice and simulated login failure, the Facebook debug panel's
 * permission failure, the main panel's key and prefs, and the reset popup. xUnit builds a new
 * instance for each test, so every test starts the server in the constructor and resets the engine
 * in Dispose. Each step waits with RunUntil for a control or text before acting, and passes the
 * screen dump as the failure message.
 */
using System;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The admin panels of a development server (the client's Local server is one), as the start wires
    /// them: the prelogin panel's server choice and simulated errors, the main panel's secret key and prefs, and the
    /// reset popup that resets the player.
    /// </summary>
    public class AdminTests : IDisposable
    {
        /// <summary>
        /// Typed into the custom server field; the test then expects the current-server text and
        /// PreloginManager's override to hold exactly this string.
        /// </summary>
        private const string LocalAddress = "http://localhost:81/ckservice.svc/";

        public void Dispose()
        {
            Engine.Reset();
        }

        public AdminTests()
        {
            Phone.StartServer();
        }

        [Fact]
        public void ThePreloginPanelChangesTheServerAndSimulatesALoginFailure()
        {
            Phone.FreshInstallUpToTheChoice();
            TapWhenShown("AdminButton");
            TapWhenShown("ChangeServerAdminPanelButton");
            TapWhenShown("ServerDevelopment");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("CurrentServerText") == "Development", 5f), Phone.Screen());
            Assert.Equal(CKMClient.ServerType.Development, JellySingletonHolder<ICKMClient, CKMClient>.Instance.TargetServer);
            TapWhenShown("CustomServerInputField");
            // TypeText is repeated until it returns true, so the text lands once the tapped field
            // takes input.
            Assert.True(Phone.RunUntil(() => Engine.TypeText(LocalAddress), 5f));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("CustomServerInputField") == LocalAddress, 5f), Phone.Screen());
            TapWhenShown("CustomServerButton");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("CurrentServerText") == LocalAddress, 5f), Phone.Screen());
            Assert.Equal(LocalAddress, JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.OverrideConnectionString);

            TapWhenShown("ChangeServerAdminPanelButton");
            TapWhenShown("ServerDebugAdminPanelButton");
            TapWhenShown("OnDebugActivateToggle");
            TapWhenShown("OnLoginConnectionFailureToggle");
            // Waits for the toggle to report on, so Play is pressed only with the failure armed.
            Assert.True(Phone.RunUntil(() => Engine.FindActive("OnLoginConnectionFailureToggle").GetComponent<UnityEngine.UI.Toggle>().isOn, 5f));
            TapWhenShown("PlayButton");

            // The simulated failure offers a retry; the retry reaches the custom address.
            Assert.True(Phone.RunUntil(() => Engine.FindActive("OkButton") != null, Phone.LoginSeconds), Phone.Screen());
            // A predicate that never holds makes RunUntil a plain six-second wait before the retry
            // is tapped.
            Phone.RunUntil(() => false, 6f);
            Phone.Tap("OkButton");
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
        }

        [Fact]
        public void TheFacebookDebugPanelsPermissionFailureFailsTheFacebookLogin()
        {
            Phone.FreshInstallUpToTheChoice();
            TapWhenShown("AdminButton");
            TapWhenShown("FacebookDebugPanelButton");
            TapWhenShown("OnDebugActivateToggle");
            TapWhenShown("OnPermissionFailToggle");

            TapWhenShown("LoginButton");

            Assert.True(Phone.RunUntil(() => Phone.TextOf("TitleText") == "FACEBOOK LOGIN FAILED", 10f), Phone.Screen());
            // The failed login must leave the player logged out and still on level 0.
            Assert.False(FacebookProxy.Instance.IsLoggedIn);
            Assert.Equal(0, Application.loadedLevel);
        }

        [Fact]
        public void TheMainPanelShowsTheSecretKeyAndClearsThePrefs()
        {
            Phone.NewGuestInMainLevel();
            Assert.True(SaveManager.IsConnectedRegular);

            TapWhenShown("AdminButton");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("OpenPanelButtonText") == "Close", 5f), Phone.Screen());
            // The panel shows the key from the last login response.
            Assert.Equal(LoginResponseContainer.LoginResponse.Key, Phone.TextOf("SecretKeyInputField"));
            TapWhenShown("ClearPlayerPrefs");

            // Clearing the prefs drops the regular connection that the guest login set up.
            Assert.True(Phone.RunUntil(() => !SaveManager.IsConnectedRegular, 5f));
        }

        [Fact]
        public void TheResetPopupSwitchesTheCheatAndItsConfirmStartsANewPlayer()
        {
            Phone.NewGuestInMainLevel();
            string key = LoginResponseContainer.LoginResponse.Key;
            // Read before the tap, because the reset button flips the cheat flag whichever way it
            // stood.
            bool canUseCheat = GameManager.Instance.CanUseCheat;

            TapWhenShown("AdminButton");
            TapWhenShown("ResetButton");
            Assert.True(Phone.RunUntil(() => GameManager.Instance.CanUseCheat != canUseCheat, 5f));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/Title") == "ARE YOU SURE?", 5f), Phone.Screen());
            // A one-second wait before the confirm tap.
            Phone.RunUntil(() => false, 1f);
            Phone.Tap("ConfirmButton");

            // Confirming reloads level 0 and a new login follows; a different key shows that a new
            // player was made rather than the old one restored.
            Assert.True(Phone.RunUntil(() => Application.loadedLevel == 0, 10f), Phone.Screen());
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.NotEqual(key, LoginResponseContainer.LoginResponse.Key);
        }

        /// <summary>Taps the control once it shows (a panel opens on the frame after its button's click).</summary>
        private static void TapWhenShown(string name)
        {
            Assert.True(Phone.RunUntil(() => Engine.FindActive(name) != null, 5f), Phone.Screen());
            Phone.Tap(name);
        }
    }
}
