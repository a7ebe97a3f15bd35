/*
 * xUnit tests that check the background services and libraries against the server, by reading the
 * log files each service writes under the persistent data path and by capturing the game's console
 * output. Each test starts the server in its constructor and ends by resetting the engine and
 * logging out of Facebook, so no state reaches the next test. The static helpers ServiceLogLines
 * and Captured are also used by ProfileTests. Because the log files outlive a single test, tests
 * count a log's lines before acting and look only at lines written afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MideRel;
using MideRel.SaveManger;
using PirateKings.Managers.Caching;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The background services and libraries, joined to the running game as the start joins them,
    /// against the server stand-in and the SDK stand-ins.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        public ServicesTests()
        {
            Phone.StartServer();
        }

        /// <summary>The phone's Facebook session ends with the test, so no later player inherits it.</summary>
        public void Dispose()
        {
            Engine.Reset();
            Facebook.Unity.FB.LogOut();
        }

        /// <summary>The lines a stand-in service wrote to its log under the persistent data path.</summary>
        internal static string[] ServiceLogLines(string service)
        {
            string path = Path.Combine(Application.persistentDataPath, "services", service + ".log");
            // A service that has logged nothing yet gives an empty array, so a starting count is
            // 0.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>What the game writes to standard output (its log) while the action runs.</summary>
        internal static string Captured(Action action)
        {
            TextWriter original = Console.Out;
            var writer = new StringWriter();
            // The writer is synchronized because the game may write from other threads while the
            // action runs.
            Console.SetOut(TextWriter.Synchronized(writer));
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so an action that throws still gives the console back.
                Console.SetOut(original);
            }
            return writer.ToString();
        }

        [Fact]
        public void QuittingSchedulesTheComeBackNotificationsAndTheNextStartClearsThem()
        {
            Phone.NewGuestInMainLevel();
            Engine.Quit();

            // A missing key reads as an empty list.
            JArray scheduled = JArray.Parse(PlayerPrefs.GetString(ELANManager.PrefsKey, "[]"));
            // Only the come-back notifications count; each delay in seconds becomes whole hours,
            // so 86400 gives 24.
            double[] comeBackHours = scheduled.Where(n => ((string)n["Id"]).StartsWith("LocalGeneral_"))
                .Select(n => Math.Round((long)n["DelaySeconds"] / 3600.0)).ToArray();
            // Equality is checked in order: one day, two days, then a week.
            Assert.Equal(new double[] { 24, 48, 168 }, comeBackHours);

            Phone.Boot(false);
            // The default here is empty, not "[]", so this passes only if the next start wrote an
            // empty list, not if the key is absent.
            Assert.Equal("[]", PlayerPrefs.GetString(ELANManager.PrefsKey, string.Empty));
        }

        [Fact]
        public void TheLoginSendsTheRegistrationIdThatGcmGaveForTheTestingSender()
        {
            string output = Captured(Phone.NewGuestInMainLevel);

            // The newest gcm line is the registration made by this login.
            JObject register = JObject.Parse(ServiceLogLines("gcm").Last());
            Assert.Equal("YOUR_GCM_TESTING_SENDER_ID", (string)register["payload"]["sender"]);
            // The login output must mention the same registration id that gcm returned.
            Assert.Contains("with device token " + (string)register["payload"]["registrationId"], output);
        }

        [Fact]
        public void TheSessionStartReachesEverySenderThatTheLoginEnables()
        {
            string[] senders = { "mixpanel", "cloudfront", "sqs", "kinesis" };
            // Starting counts per sender, so only this session's lines are searched.
            int[] before = senders.Select(s => ServiceLogLines(s).Length).ToArray();

            Phone.NewGuestInMainLevel();

            for (int i = 0; i < senders.Length; i++)
            {
                // Copied into locals that the lambda captures; the sender name is the failure
                // message, naming which one missed the event.
                int skip = before[i];
                string sender = senders[i];
                Assert.True(Phone.RunUntil(() => ServiceLogLines(sender).Skip(skip).Any(line => line.Contains("General_New_Session")), 10f), sender);
            }
        }

        [Fact]
        public void AnInstallFromAnAdGivesItsAttributionToTheServer()
        {
            string folder = Path.Combine(Application.persistentDataPath, "appsflyer");
            Directory.CreateDirectory(folder);
            string conversion = Path.Combine(folder, "conversion.json");
            // The conversion file must exist before the install starts, so the game reads this
            // install as coming from an ad.
            File.WriteAllText(conversion, "{\"af_status\":\"Non-organic\",\"media_source\":\"localads\",\"campaign\":\"spring\"}");
            try
            {
                Phone.NewGuestInMainLevel();
                // Waiting until the callbacks have handled the login response means the
                // attribution was sent before the reboot.
                Assert.True(Phone.RunUntil(() => AppsFlyerTrackerCallbacks.Instance.IsLoginResponseProcessed, 10f));
                Phone.Boot(false);
                // The reboot's login response shows what the server stored.
                Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            }
            finally
            {
                // Deleted whatever happens, so later installs are not attributed to the ad.
                File.Delete(conversion);
            }

            // Name/value pairs become a dictionary; a repeated name would throw.
            var attribution = LoginResponseContainer.LoginResponse.AttributionData.ToDictionary(p => p.Name, p => p.Value);
            Assert.Contains("localads", attribution["RawAttributionData"]);
            // media_source becomes Referral, campaign becomes SubPublisher, and the raw data keeps
            // the whole record.
            Assert.Equal("localads", attribution["Referral"]);
            Assert.Equal("spring", attribution["SubPublisher"]);
        }

        [Fact]
        public void AnErrorIsPostedToTheQueueThatThePreloginDataNames()
        {
            Phone.NewGuestInMainLevel();
            int before = ServiceLogLines("sqs-reports").Length;

            Debug.LogError("The cannon jammed");
            Debug.LogWarning("The wind turned");
            // Three frames give the reporter time to post.
            Engine.Run(3 * Engine.DefaultFrameSeconds, true);

            string[] posted = ServiceLogLines("sqs-reports").Skip(before).ToArray();
            // Single proves the error was posted and the warning was not.
            JObject report = JObject.Parse(Assert.Single(posted));
            // The report goes to the queue named by the prelogin data's LogURL.
            Assert.Equal(PreloginManager.Instance.Data.LogURL, (string)report["payload"]["queue"]);
            Assert.Equal("The cannon jammed", (string)report["payload"]["report"]["ErrorName"]);
        }

        [Fact]
        public void SupportGetsTheTraceLogOfThisSession()
        {
            // A player back after the tutorial, whose taps no tutorial step holds.
            Phone.PlayerPastTheTutorial();
            int before = ServiceLogLines("sendgrid").Length;

            // One second lets the HUD settle before the side menu is tapped.
            Engine.Run(1f, true);
            Phone.Tap("SideMenu");
            Assert.True(Phone.RunUntil(() => SideMenu.Instance.DraggbleUI.CurrentSlideProgress >= 1, 3f), Phone.Screen());
            Phone.Tap("SettingsButton");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("SupportButton") != null, 3f));
            Phone.Tap("SupportButton");
            // The result is not asserted; the Single below fails if no mail arrived.
            Phone.RunUntil(() => ServiceLogLines("sendgrid").Length > before, 2f);

            // Exactly one mail is sent for the support tap.
            JObject mail = JObject.Parse(ServiceLogLines("sendgrid").Skip(before).Single());
            Assert.StartsWith("TraceLog ", (string)mail["payload"]["subject"]);
            Assert.Contains("Login: name: " + LoginResponseContainer.LoginResponse.PlayerMetaData.Name, (string)mail["payload"]["body"]);
        }

        [Fact]
        public void TheNextRunReadsThePlayerThatThisRunSaved()
        {
            Phone.NewGuestInMainLevel();
            LoginResponse login = LoginResponseContainer.LoginResponse;
            // Quitting saves the player; Reset clears the running game, so the values below come
            // from what was saved.
            Engine.Quit();
            Engine.Reset();

            Assert.True(SaveManager.IsConnectedRegular);
            Assert.Equal(login.Key, SaveManager.RegularSecretKey);
            // The secret keys are stored as one string with each key followed by a semicolon.
            Assert.Contains(login.Key + ";", SaveManager.AllSecretKeys);
            Assert.Equal(login.PlayerMetaData.Name, SaveManager.LastPlayerName);
            Assert.Equal(login.PlayerState.Cash, SaveManager.LoadPlayerImage().Cash);
            Assert.Equal(login.Island.Level, SaveManager.LoadPlayerIslandImage().Level);
        }

        [Fact]
        public void ANewPlayerSeesTheIntroUntilHeTapsTheFirstTimeMessage()
        {
            Phone.NewGuestInMainLevel();
            IslandManager islands = IslandManager.Instance;
            Assert.True(Phone.RunUntil(() => islands.VisibleWorld == IslandManager.WorldType.Intro, 5f));
            // While the intro shows, the player's own island is hidden.
            Assert.False(islands.PlayerIslandContainer.activeSelf);

            // The intro's timeline damages its island item on the way.
            IntroIslandItem item = islands.GetComponentInChildren<IntroIslandItem>();
            // The true argument asks for the damaged sprite name of the item's type and level.
            string damaged = ItemContainerBase.GetItemName(item.ItemType, item.Level, true);
            Assert.True(Phone.RunUntil(() => item.Sprite.SpriteName == damaged, 10f));

            Phone.Tap("FirstTimeMessage");
            // The asserts follow the tap without waiting, so the switch to the game world and the
            // intro's removal must be done by the time Tap returns.
            Assert.Equal(IslandManager.WorldType.Game, islands.VisibleWorld);
            Assert.True(islands.PlayerIslandContainer.activeSelf);
            Assert.Null(islands.GetComponentInChildren<Intro>());
            // The intro goes with its object, its camera too.
            Assert.Null(islands.GetComponentInChildren<IntroCamera>());
        }

        [Fact]
        public void TheTutorialsEndReachesAppsFlyerAndFacebook()
        {
            // A new guest stopped at the first time message, so the tutorial's end has not been
            // reported yet.
            Phone.NewGuestAtTheFirstTimeMessage();
            int appsFlyer = ServiceLogLines("appsflyer").Length;
            int facebook = ServiceLogLines("facebook").Length;
            Phone.FirstSpin();

            // The name popup, the tutorial's last step: skipping the name ends it.
            TutorialAssets.Instance.ShowEnterNamePopup();
            Assert.True(Phone.RunUntil(() => Engine.FindActive("SkipBtn") != null, 5f), Phone.Screen());
            Phone.Tap("SkipBtn");

            // The Facebook line is checked only after AppsFlyer's appeared, so no separate wait is
            // needed for it.
            Assert.True(Phone.RunUntil(() => ServiceLogLines("appsflyer").Skip(appsFlyer).Any(line => line.Contains("\"TutorialEnded\"")), 10f), Phone.Screen());
            Assert.Contains(ServiceLogLines("facebook").Skip(facebook), line => line.Contains("\"TutorialEnded\""));
        }

        [Fact]
        public void OnTheWebTheFacebookLoginGoesThroughThePagesScript()
        {
            // The platform is shared by all tests, so it goes back to Android in finally.
            Engine.Platform = RuntimePlatform.WebGLPlayer;
            try
            {
                Phone.FreshInstallUpToTheChoice();
                // On WebGL the locator supplies the web Facebook connector.
                Assert.IsType<MideRel.FacebookConnector.Concrete.WebFacebookConnector>(JellyServiceLocator.FB);
                Phone.Tap("LoginButton");
                Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
                Assert.True(LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
                // FBID is numeric, so it is turned into a string to compare with the token's user
                // id.
                Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, LoginResponseContainer.LoginResponse.PlayerMetaData.FBID.ToString());

                // The next start waits for the page's HTTP parameters, then logs the player in again.
                Phone.Boot(false);
                Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            }
            finally
            {
                Engine.Platform = RuntimePlatform.Android;
            }
        }

        [Fact]
        public void ConnectingWithFacebookUnlocksItsAchievementForTheSignedInPlayer()
        {
            PlayGamesSignIn.SignInLocalPlayer("g-1", "Captain");
            // An earlier start's sign-in prompt may have reported it already.
            PlayGamesSignIn.ResetAchievements();
            try
            {
                Phone.FreshInstallUpToTheChoice();
                Phone.Tap("LoginButton");
                // 100 means the achievement is fully unlocked.
                Assert.True(Phone.RunUntil(() => PlayGamesSignIn.GetAchievementProgress("achievement_facebook_connect") == 100, Phone.LoginSeconds), Phone.Screen());
                Assert.True(LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
            }
            finally
            {
                PlayGamesSignIn.RemoveLocalPlayer();
                PlayGamesSignIn.ResetAchievements();
            }
        }

        [Fact]
        public void ATextureIsFetchedOnceThenServedFromTheCacheUntilTheCacheIsCleared()
        {
            Phone.NewGuestInMainLevel();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8181/pictures/");
            listener.Start();
            int requests = 0;
            var picture = new Texture2D(4, 2).EncodeToPNG();
            // The listener answers one request per BeginGetContext, so Serve re-arms itself after
            // every answer.
            listener.BeginGetContext(Serve, null);
            void Serve(IAsyncResult result)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.EndGetContext(result);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // The callback runs on a thread-pool thread, so the counter is incremented
                // atomically.
                Interlocked.Increment(ref requests);
                context.Response.OutputStream.Write(picture, 0, picture.Length);
                context.Response.Close();
                listener.BeginGetContext(Serve, null);
            }
            try
            {
                var cache = (MobileFileCacheManager)JellyServiceLocator.FileCacheManager;
                string url = "http://localhost:8181/pictures/promo-art.png";
                // The PNG of a 4x2 texture decodes to width 4.
                Assert.Equal(4, LoadTexture(cache, url).width);
                Assert.True(cache.IsFileCached("promo-art.png"));
                Assert.Equal(4, LoadTexture(cache, url).width);
                // One request across two loads proves the second came from the cache.
                Assert.Equal(1, requests);

                // A file nobody read for longer than the days kept is cleared, on the cache's own thread.
                string path = cache.TranslateRemotePathToLocalCachePath(url);
                // Last read CACHE_DAYS + 1 days ago, one day past the limit, so the clear must
                // take the file.
                File.SetLastAccessTime(path, DateTime.Now.AddDays(-MobileFileCacheManager.CACHE_DAYS - 1));
                // -1 marks "not called yet"; the callback gives a count of 0 or more.
                int cleared = -1;
                cache.ClearCachedFiles(MobileFileCacheManager.CACHE_DAYS, count => cleared = count);
                Assert.True(Phone.RunUntil(() => cleared >= 0, 5f));
                Assert.False(File.Exists(path));
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>The texture the cache gives for the address, waited for.</summary>
        private static Texture2D LoadTexture(IFileCacheManager cache, string url)
        {
            Texture2D loaded = null;
            bool done = false;
            GameManager.Instance.StartCoroutine(cache.GetTexture(url, (texture, ok) =>
            {
                // A failed load leaves null, so the caller's width check fails.
                loaded = ok ? texture : null;
                done = true;
            }));
            // The coroutine runs only as frames advance, which RunUntil provides.
            Assert.True(Phone.RunUntil(() => done, 10f));
            return loaded;
        }

        [Fact]
        public void AnAnswerReachesTheLevelsListenersUntilTheNextLevelLoads()
        {
            Phone.NewGuestInMainLevel();
            var client = (CKMClient)CKMClient.Instance;
            int stateChanges = 0;
            GetStatisticsResponse answer = null;
            client.OnPlayerStateChanged += player => stateChanges++;
            // One statistics answer raises exactly one player-state change.
            client.GetStatistics(response => answer = response);
            Assert.True(Phone.RunUntil(() => answer != null, 5f));
            Assert.True(answer.IsValid);
            Assert.NotNull(answer.Statistics);
            Assert.Equal(1, stateChanges);

            Application.LoadLevel(Host.Levels.PreloaderLevel);
            // Three frames let the preloader level load.
            Engine.Run(3 * Engine.DefaultFrameSeconds, true);
            answer = null;
            client.GetStatistics(response => answer = response);
            Assert.True(Phone.RunUntil(() => answer != null, 5f));
            // The count stays 1: after the level change the answer no longer reaches the listener
            // added in the earlier level.
            Assert.Equal(1, stateChanges);
        }

        [Fact]
        public void TheLoginLoadsThePlayersIslandAndPlacesTheDecalsOfTheBundleItNames()
        {
            Phone.NewGuestInMainLevel();
            // 1 means the island of the player's level is fully loaded.
            Assert.Equal(1f, ResourceManager.Instance.GetIslandLoadProgress(LoginResponseContainer.LoginResponse.Island.Level));

            Transform island = IslandManager.Instance.PlayerIsland.transform;
            Transform wheelButtonParent = Wheel.Instance.WheelButton.transform.parent;
            // Both decals come from the bundle that the login names, one on the island and one
            // beside the wheel button.
            Assert.True(Phone.RunUntil(() => HasChildNamed(island, "Decals winter v2 IslandDecal") &&
                HasChildNamed(wheelButtonParent, "Decals winter v2 ButtonDecal"), 10f));
        }

        private static bool HasChildNamed(Transform parent, string prefix)
        {
            // Only direct children are searched, and an inactive child does not count.
            return parent.Cast<Transform>().Any(child => child.name.StartsWith(prefix) && child.gameObject.activeSelf);
        }

        [Fact]
        public void AFacebookLoginKeepsItsGrantedScopeAndPacksThePlayingFriendsPicturesInOneAtlas()
        {
            Phone.FreshInstallUpToTheChoice();
            Phone.Tap("LoginButton");
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());

            FacebookProxy facebook = FacebookProxy.Instance;
            Assert.True(facebook.IsLoggedIn);
            // The granted permissions are saved as one comma-separated string.
            Assert.Contains("user_friends", JellySaveManager.Load("savedPermissions", string.Empty).Split(','));
            Assert.NotEmpty(facebook.Friends);
            Assert.True(Phone.RunUntil(() => facebook.FriendsAtlas != null, 10f));
            // Playing friends are the friend ids not listed as non-playing.
            string[] playing = facebook.Friends.Keys.Except(facebook.NonPlayingFriends.Select(f => f.ScopedId)).ToArray();
            Assert.NotEmpty(playing);
            foreach (string friend in playing)
            {
                // A positive width shows each playing friend's picture has a cell in the atlas.
                Assert.True(facebook.GetPictureRect(friend).width > 0, friend);
            }
            // The Facebook log must show the app activation event.
            Assert.Contains(ServiceLogLines("facebook"), line => line.Contains("fb_mobile_activate_app"));
        }
    }
}
