using System;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 52-54: the admin panels of a development server (the client's Local server is one), as the start wires
    /// them: the prelogin panel's server choice and simulated errors, the main panel's secret key and prefs, and the
    /// reset popup that resets the player.
    /// </summary>
    public class AdminTests : IDisposable
    {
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
            Phone.Tap("AdminButton");
            Phone.Tap("ChangeServerAdminPanelButton");
            Phone.Tap("ServerDevelopment");
            Assert.Equal(CKMClient.ServerType.Development, JellySingletonHolder<ICKMClient, CKMClient>.Instance.TargetServer);
            Phone.Tap("CustomServerInputField");
            Assert.True(Engine.TypeText(LocalAddress));
            Phone.RunUntil(() => false, 0.2f);
            Phone.Tap("CustomServerButton");
            Assert.Equal(LocalAddress, Phone.TextOf("CurrentServerText"));
            Assert.Equal(LocalAddress, JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.OverrideConnectionString);

            Phone.Tap("ChangeServerAdminPanelButton");
            Phone.Tap("ServerDebugAdminPanelButton");
            Phone.Tap("OnDebugActivateToggle");
            Phone.Tap("OnLoginConnectionFailureToggle");
            Phone.Tap("PlayButton");

            // The simulated failure offers a retry; the retry reaches the custom address.
            Assert.True(Phone.RunUntil(() => Engine.FindActive("OkButton") != null, Phone.LoginSeconds), Phone.Screen());
            Phone.RunUntil(() => false, 6f);
            Phone.Tap("OkButton");
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
        }

        [Fact]
        public void TheMainPanelShowsTheSecretKeyAndClearsThePrefs()
        {
            Phone.NewGuestInMainLevel();
            Assert.True(SaveManager.IsConnectedRegular);

            Phone.Tap("AdminButton");
            Assert.Equal("Close", Phone.TextOf("OpenPanelButtonText"));
            Assert.Equal(LoginResponseContainer.LoginResponse.Key, Phone.TextOf("SecretKeyInputField"));
            Phone.Tap("ClearPlayerPrefs");

            Assert.False(SaveManager.IsConnectedRegular);
        }

        [Fact]
        public void TheResetPopupSwitchesTheCheatAndItsConfirmStartsANewPlayer()
        {
            Phone.NewGuestInMainLevel();
            string key = LoginResponseContainer.LoginResponse.Key;
            bool canUseCheat = GameManager.Instance.CanUseCheat;

            Phone.Tap("AdminButton");
            Phone.Tap("ResetButton");
            Assert.NotEqual(canUseCheat, GameManager.Instance.CanUseCheat);
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/Title") == "ARE YOU SURE?", 5f), Phone.Screen());
            Phone.RunUntil(() => false, 1f);
            Phone.Tap("ConfirmButton");

            Assert.True(Phone.RunUntil(() => Application.loadedLevel == 0, 10f), Phone.Screen());
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.NotEqual(key, LoginResponseContainer.LoginResponse.Key);
        }
    }
}
