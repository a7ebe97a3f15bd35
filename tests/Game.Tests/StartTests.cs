/*
 * xUnit tests that boot the game through the Phone and Engine helpers, run frames until a
 * condition holds or a timeout passes, and then check screen texts, the loaded level, the stored
 * login response and the client's settings. Each test gets a fresh instance, so the constructor
 * and Dispose bracket every test. The error tests make the login fail by setting flags on a debug
 * communicator after the login choice appears and before PLAY is tapped. In these tests level 0 is
 * loaded while login popups show and level 1 once the main level runs.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Scripts.Web_Service;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The game started as the start does, against the server stand-in: start-up, the login choice, the
    /// login, its errors, quitting from the preloader, entering the main level and the session's pause and resume.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the server is started before each one.
        /// </summary>
        public StartTests()
        {
            Phone.StartServer();
        }

        /// <summary>
        /// Runs after every test, so the next test starts from a reset engine.
        /// </summary>
        public void Dispose()
        {
            Engine.Reset();
        }

        /// <summary>
        /// The holder hands back the interface; the cast reaches concrete members such as SecretKey
        /// and TargetServer, and throws if the instance is another implementation.
        /// </summary>
        private static CKMClient Client
        {
            get { return (CKMClient)JellySingletonHolder<ICKMClient, CKMClient>.Instance; }
        }

        [Fact]
        public void StartUpShowsTheLoadingTextsAndKeepsThePhoneAwake()
        {
            Phone.NewGuestInMainLevel();
            // Boots a second time after the first guest reached the main level, so the loading
            // screen seen here is a returning start.
            Phone.Boot(false);

            // RunUntil gives false on timeout, and the text from Phone.Screen() becomes the
            // failure message.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Text") != null, 10f), Phone.Screen());
            // The loading text may be any of these five, so the test accepts each of them.
            Assert.Contains(Phone.TextOf("Text"), new[] { "LAND AHOY", "DISCOVERING ISLANDS", "RECRUITING PIRATES", "BURYING TREASURES!", "DROPPING ANCHOR" });
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Assert.Equal(2, QualitySettings.antiAliasing);
        }

        [Fact]
        public void AFreshInstallOffersTheLoginChoiceAndPlayLogsInAsAGuest()
        {
            Phone.NewGuestInMainLevel();

            LoginResponse login = LoginResponseContainer.LoginResponse;
            Assert.True(login.IsValid);
            Assert.True(SaveManager.IsConnectedRegular);
            // The key from the login must be both saved and handed to the client.
            Assert.Equal(login.Key, SaveManager.RegularSecretKey);
            Assert.Equal(login.Key, Client.SecretKey);
        }

        [Fact]
        public void TheNextStartLogsTheSamePlayerBackInWithoutTheChoice()
        {
            Phone.NewGuestInMainLevel();
            // The key is read before rebooting so it can be compared with the second login's key.
            string key = LoginResponseContainer.LoginResponse.Key;

            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());

            Assert.Equal(key, LoginResponseContainer.LoginResponse.Key);
            // At least two logins have happened, the first start and this one.
            Assert.True(LoginResponseContainer.LoginResponse.SessionNumber >= 2);
        }

        [Fact]
        public void TheMainLevelShowsThePlayerAsTheServerSentIt()
        {
            Phone.NewGuestInMainLevel();
            // The result is not asserted; on a timeout the text checks below fail instead.
            Phone.RunUntil(() => Phone.TextOf("SideMenu/SpinsText") != null, 5f);

            LoginResponse login = LoginResponseContainer.LoginResponse;
            Assert.Equal(login.PlayerMetaData.Name, Phone.TextOf("SideMenu/PlayerName"));
            // "N0" gives group separators and no decimals, so 12345 shows as "12,345" in an en-US
            // culture.
            Assert.Equal(login.PlayerState.Cash.ToString("N0"), Phone.TextOf("SideMenu/CashText"));
            Assert.Equal(login.PlayerState.Spins.ToString("N0"), Phone.TextOf("SideMenu/SpinsText"));
            // The shield count must equal the number of shield objects that are active.
            Assert.Equal(login.PlayerState.Shields, GUIManager.Instance.Shields.Count(shield => shield.gameObject.activeSelf));
        }

        /// <summary>
        /// A fresh install whose PLAY meets the login error that the debug communicator is set to give; runs until the
        /// popup of that template offers its OK button.
        /// </summary>
        private static void LoginMeets(Action<DebugSimpleRetryCommunicator> error, string popup)
        {
            Phone.FreshInstallUpToTheChoice();
            // The error flags must be set before the tap, because the PLAY tap makes the login
            // that meets them.
            error((DebugSimpleRetryCommunicator)Client.SetupDebugCommunicator());
            Phone.Tap("PlayButton");

            Assert.True(Phone.RunUntil(() => Engine.FindActive("OkButton") != null, Phone.LoginSeconds), Phone.Screen());
            // StartsWith lets a popup whose object name carries a suffix still match its template
            // name.
            Assert.StartsWith(popup, Object.FindObjectOfType<TemplatePopupTemplate>().name);
        }

        [Fact]
        public void ALostConnectionOffersARetryThatLogsIn()
        {
            LoginMeets(communicator => communicator.IsLoginConnectionFailure = true, "PopupRetryConnectionMobile");
            Assert.Equal(0, Application.loadedLevel);

            // The condition is never true, so this only runs six seconds of frames before the
            // retry is tapped.
            Phone.RunUntil(() => false, 6f);
            Phone.Tap("OkButton");
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
        }

        [Fact]
        public void AnOldClientIsAskedToUpdateAndGoesNoFurther()
        {
            LoginMeets(communicator => communicator.IsOldGameClientError = true, "PopupUpdateClient");
            // Two seconds pass, yet the game stays on level 0 and does not go on.
            Phone.RunUntil(() => false, 2f);
            Assert.Equal(0, Application.loadedLevel);
        }

        [Fact]
        public void AnOldServerSendsTheLoginToTheReviewServer()
        {
            // The review server cannot be reached from here: its login ends in the retry popup.
            LoginMeets(communicator => communicator.IsOldGameServerError = true, "PopupRetryConnectionMobile");
            // The old-server error switches the client's target to the review server.
            Assert.Equal(CKMClient.ServerType.Review, Client.TargetServer);
            Assert.Equal(0, Application.loadedLevel);
        }

        [Fact]
        public void BackOnThePreloaderQuits()
        {
            Phone.Boot(false);
            Engine.Frame();

            Engine.PressKey(KeyCode.Escape);
            // Runs three frames so the key press is handled.
            Engine.Run(3 * Engine.DefaultFrameSeconds, false);

            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ALongPauseLogsInAgainAndAShortOneDoesNot()
        {
            Phone.NewGuestInMainLevel();
            int session = LoginResponseContainer.LoginResponse.SessionNumber;

            Engine.Pause(true);
            Engine.Pause(false);
            // An immediate resume is a short pause: the game stays in level 1 and keeps its
            // session number.
            Engine.Run(1f, true);
            Assert.Equal(1, Application.loadedLevel);
            Assert.Equal(session, LoginResponseContainer.LoginResponse.SessionNumber);

            // With a minimum of zero minutes, any pause counts as long enough to reconnect.
            GameManager.Instance.MinPauseMinutesReconnect = 0;
            Engine.Pause(true);
            Engine.Pause(false);
            // A long pause first drops back to level 0, then the login brings the main level back.
            Assert.True(Phone.RunUntil(() => Application.loadedLevel == 0, 5f));
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.True(LoginResponseContainer.LoginResponse.SessionNumber > session);
        }

        [Fact]
        public void AStartOfTheSamePlayerElsewhereExpiresTheSessionAndTryAgainLogsInAgain()
        {
            Phone.PlayerPastTheTutorial(true);
            int session = LoginResponseContainer.LoginResponse.SessionNumber;
            using (var http = new HttpClient())
            {
                // A login with the same device id from outside the game opens a new session and
                // expires the game's one.
                string login = new JObject { ["UDID"] = SystemInfo.deviceUniqueIdentifier, ["GameVersion"] = 250 }.ToString();
                http.PostAsync("http://localhost:81/ckservice.svc/v3.4/login", new StringContent(login)).Result.EnsureSuccessStatusCode();
            }

            // The tap makes a request that meets the expired session and brings up the connection
            // error.
            Phone.Tap("Button");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/CloseBigButton/Text") == "TRY AGAIN", 10f), Phone.Screen());
            Assert.Equal("CONNECTION ERROR", Phone.TextOf("MessagePopup/Title"));
            Phone.Tap("CloseBigButton");
            Assert.True(Phone.RunUntil(() => Application.loadedLevel == 0, 5f), Phone.Screen());
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            // Two sessions are added, one for the outside login and one for the login after TRY
            // AGAIN; from 5, the outside login makes 6 and the game's makes 7.
            Assert.Equal(session + 2, LoginResponseContainer.LoginResponse.SessionNumber);
        }

        [Fact]
        public void TheClientTalksToTheServerOfTheSettingsUnlessThePreloginDataOverridesIt()
        {
            Phone.Boot(true);
            PreloginManager prelogin = JellySingletonHolder<PreloginManager, PreloginManager>.Instance;
            // The client's URLs can only be checked once the prelogin data has arrived.
            Assert.True(Phone.RunUntil(() => prelogin.Data != null, 10f));
            CKMClient client = Client;

            Assert.Equal(CKMClient.ServerType.Local, client.TargetServer);
            Assert.True(client.IsDevelopment);
            Assert.Equal("http://localhost:81/ckservice.svc/prelogin", client.PreloginDataURL);

            prelogin.Data.OverrideConnectionString = "http://localhost:8080/other.svc";
            // The override string is ignored until its flag is set.
            Assert.Equal("http://localhost:81/ckservice.svc/prelogin", client.PreloginDataURL);
            prelogin.Data.UseOverrideConnectionString = true;
            // With the flag set, the URL is the override string with "/prelogin" appended.
            Assert.Equal("http://localhost:8080/other.svc/prelogin", client.PreloginDataURL);

            prelogin.Data.UseOverrideConnectionString = false;
            client.ChangeToReviewServer();
            Assert.Equal(CKMClient.ServerType.Review, client.TargetServer);
            // The review server counts as neither production nor development.
            Assert.False(client.IsProduction || client.IsDevelopment);
            // The target can also be set directly, and the URL follows it.
            client.TargetServer = CKMClient.ServerType.AWSDev;
            Assert.Equal("https://aws-dev.server.example/ckservice.svc/prelogin", client.PreloginDataURL);
        }
    }
}
