/*
 * xUnit tests that play the profile features through the running game, tapping with Phone and
 * advancing frames with Engine, then checking the screen, SaveManager and the server's login
 * response. xUnit builds a new instance for each test, so the constructor starts the server every
 * time and Dispose resets the engine afterwards. A module initializer sets the promo codes once,
 * before any instance exists, so the server can give them out. Private helpers open the side menu,
 * type a name, submit a promo code, press back and collect the addresses opened during an action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The pirate name, the avatar and flag, the settings, the promo code, the rating and the back
    /// button, played through the start's builders against the server stand-in.
    /// </summary>
    public class ProfileTests : IDisposable
    {
        /// <summary>
        /// Entries are code=Reward:amount, separated by commas; GOLD gives 10000 cash, which the
        /// promo test expects as "+10,000" and as StartingCash + 10000.
        /// </summary>
        private const string PromoCodes = "GOLD=Cash:10000,SPINS=Spins:25";

        public ProfileTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        /// <summary>The server stand-in of the tests gives out these promo codes.</summary>
        [ModuleInitializer]
        internal static void SetPromoCodes()
        {
            // A module initializer runs once when the assembly loads, before any test constructor
            // calls StartServer, so the variable is already set when the server starts.
            Environment.SetEnvironmentVariable(PlayerStore.PromoCodesVariable, PromoCodes);
        }

        #region Jobs

        [Fact]
        public void ATypedNameIsSavedByTheServerAndShownOnTheHud()
        {
            TypeNameInTheNamePopup("Blackbeard");
            // SaveBtn only exists for a name the popup accepts; see the too-short case below.
            Phone.Tap("SaveBtn");

            // RunUntil returns false on timeout, and Phone.Screen() is only the failure message,
            // so a timeout reports what was on screen.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("SideMenu/PlayerName") == "Blackbeard", 5f), Phone.Screen());
            // The accepted name is kept both as the regular user's name and as the last player's
            // name.
            Assert.Equal("Blackbeard", SaveManager.RegularUserName);
            Assert.Equal("Blackbeard", SaveManager.LastPlayerName);
            // A successful save closes the popup.
            Assert.False(EnterPirateNamePopup.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void SavingTheNameLogsTheNameEventWithThePopupsFlags()
        {
            // The log file may already hold lines from earlier runs, so only lines after this
            // count are searched.
            int before = ServicesTests.ServiceLogLines("mixpanel").Length;
            TypeNameInTheNamePopup("Longjohn");
            Phone.Tap("SaveBtn");

            // The lambda re-reads the file on every call, so RunUntil sees events written while
            // frames run.
            Func<string> nameEvent = () => ServicesTests.ServiceLogLines("mixpanel").Skip(before)
                .FirstOrDefault(line => line.Contains("\"Tutorial_Enter_Name\""));
            Assert.True(Phone.RunUntil(() => nameEvent() != null, 5f), Phone.Screen());
            JToken properties = JObject.Parse(nameEvent())["payload"]["properties"];
            // The typed name differs from the generated one and Save was tapped instead of Skip,
            // so Changed is true and Skipped false.
            Assert.True((bool)properties["DefaultNameChanged"]);
            Assert.False((bool)properties["DefaultNameSkipped"]);
        }

        [Fact]
        public void TheProfileShowsTheSpinsAndBuildsTheServerCounted()
        {
            Phone.PlayerPastTheTutorial(true);
            IslandTests.OpenShop();
            IslandTests.TapShopItem(IslandItemType.Ships, 1);
            // Ships at level 1 means the server confirmed the one build this test makes.
            Assert.True(Phone.RunUntil(() => IslandManager.Instance.PlayerIsland.IslandObject[IslandItemType.Ships].Level == 1, 5f), Phone.Screen());

            // Rebooting makes the profile statistics come from a fresh login rather than from the
            // running client.
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && StatisticsCamera.Instance.ShownStatistics.Count > 0, Phone.LoginSeconds), Phone.Screen());
            Assert.Contains(new KeyValuePair<string, int>("Total Spins", 1), StatisticsCamera.Instance.ShownStatistics);
            Assert.Contains(new KeyValuePair<string, int>("Items Built", 1), StatisticsCamera.Instance.ShownStatistics);
        }

        [Fact]
        public void ANameThatIsTakenOrTooShortIsNotSaved()
        {
            // Two characters are too short, so the save button never shows.
            TypeNameInTheNamePopup("Jo");
            Assert.Null(Engine.FindActive("SaveBtn"));

            Phone.Tap("EnterPirateName");
            Engine.TypeText("Mary Read");
            Engine.Run(0.5f, true);
            Phone.Tap("SaveBtn");

            // "Mary Read" is already taken on the server, so the save is refused with this
            // message.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("ErrorTxtBox") == "Name already exists", 5f), Phone.Screen());
            // After the refusal the field goes back to the name the server generated, and the HUD
            // keeps the old name.
            Assert.Equal(LoginResponseContainer.LoginResponse.GeneratedName, Phone.TextOf("EnterPirateNamePopup/PlayerNameTxt"));
            Assert.NotEqual("Mary Read", Phone.TextOf("SideMenu/PlayerName"));
        }

        [Fact]
        public void TheChosenAvatarAndFlagAreSavedByTheServer()
        {
            OpenSideMenu("ProfileButton");
            Phone.Tap("Scroll");
            // The condition never holds, so this just runs the game for one second; the same
            // pattern lets animations finish elsewhere.
            Phone.RunUntil(() => false, 1f);
            Phone.Tap("AvatarFlagSelector/AvatarContainer/Page 1/Line 2/AvatarPrefab(Clone)");
            Phone.Tap("FlagButton");
            Phone.Tap("AvatarFlagSelector/FlagContainer/Page 1/Line 1/FlagPrefab(Clone)");
            Phone.Tap("SaveButton");

            Assert.True(Phone.RunUntil(() => Engine.FindActive("SaveButton") == null, 5f), Phone.Screen());
            // The test expects the tapped avatar cell to be index 5 and the tapped flag cell to be
            // index 0.
            Assert.Equal(5, GUIManager.Instance.SavedAvatarIndex);
            Assert.Equal(0, GUIManager.Instance.SavedFlagIndex);
            // A reboot proves the choice was stored by the server and not just in the GUI.
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.Equal(5, LoginResponseContainer.LoginResponse.PlayerMetaData.Avatar);
            Assert.Equal(0, LoginResponseContainer.LoginResponse.PlayerMetaData.Flag);
        }

        [Fact]
        public void TheSettingsOpenTheirPagesSetTheVolumeAndTurnNotificationsOff()
        {
            OpenSideMenu("SettingsButton");

            // Five taps open four addresses: Credits only opens its popup, whose Link opens the
            // fourth.
            string opened = OpenedUrls(() =>
            {
                Phone.Tap("SupportButton");
                Phone.Tap("HelpButton");
                Phone.Tap("FanPageButton");
                Phone.Tap("CreditsButton");
                Phone.RunUntil(() => Engine.FindActive("Link") != null, 2f);
                Phone.Tap("Link");
            });
            Assert.Equal(4, opened.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
            // One of the addresses carries the player's secret key as its SK parameter, and the
            // credits popup shows the same key as the user id.
            Assert.Contains("SK=" + LoginResponseContainer.LoginResponse.Key, opened);
            Assert.Equal(LoginResponseContainer.LoginResponse.Key, Phone.TextOf("CreditsPopup/UserId"));

            Phone.Tap("CloseButton");
            Phone.Tap("MusicVolumeSlider");
            // The test expects one tap on the slider to set the music volume to 0.5.
            Assert.Equal(0.5f, AudioManager.Instance.MusicVolume);

            // Notifications start on, so turning them off is a real change that must survive the
            // reboot below.
            Assert.True(LoginResponseContainer.LoginResponse.IsLocalPushEnabled);
            Phone.Tap("NotificationsToggle");
            Phone.RunUntil(() => false, 1f);
            Assert.False(SaveManager.AreClientSideNotificationsEnabled);
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.False(LoginResponseContainer.LoginResponse.IsLocalPushEnabled);
        }

        [Fact]
        public void TheStartsSignInPromptSignsThePlayerInSoTheCreditsAchievementIsReportedAndGooglePlayOpensThePage()
        {
            // With no Play Games player on the phone, any sign-in must come from the prompt that
            // runs at start.
            PlayGamesSignIn.RemoveLocalPlayer();
            try
            {
                OpenSideMenu("SettingsButton");
                Assert.True(GameCenterManager.IsUserAuthenticated());

                Phone.Tap("CreditsButton");
                // Opening the credits reports the achievement as fully done, which needs the
                // signed-in player.
                Assert.Equal(100, PlayGamesSignIn.GetAchievementProgress("achievement_credits"));
                Phone.Tap("CloseButton");
                Phone.RunUntil(() => false, 1f);
                Assert.Contains("PlayGames: achievements page opened", ServicesTests.Captured(() => Phone.Tap("GooglePlayService")));
            }
            finally
            {
                // The signed-in player and the achievements are shared by every test, so both are
                // cleared whatever the outcome.
                PlayGamesSignIn.RemoveLocalPlayer();
                PlayGamesSignIn.ResetAchievements();
            }
        }

        [Fact]
        public void APromoCodeGivesItsRewardOnceAndAnUnknownOneNothing()
        {
            OpenSideMenu("SettingsButton");

            // Lowercase "gold" must still give the GOLD reward.
            UsePromoCode("gold");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/Amount") == "+10,000", 5f), Phone.Screen());
            Assert.Equal("YOU WON:", Phone.TextOf("MessagePopup/Title"));
            Phone.Tap("GUIManager/MessagePopup/CancelButton");
            // A null title means the message popup has closed.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/Title") == null, 2f), Phone.Screen());

            // The field still holds "gold", so submitting again repeats the same code.
            Phone.Tap("SubmitPromoCode");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/MessageText") == "You've already used this code", 5f), Phone.Screen());
            Phone.Tap("GUIManager/MessagePopup/CancelButton");
            Phone.RunUntil(() => false, 1f);

            UsePromoCode("nope");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("MessagePopup/MessageText") == "That code doesn't exist", 5f), Phone.Screen());
            // Cash rose exactly once by 10000: neither the repeated code nor the unknown one gave
            // anything.
            Assert.Equal(PlayerStore.StartingCash + 10000, CKMClient.Instance.LatestPlayerImage.Cash);
        }

        [Fact]
        public void LowMarksOpenSupportAndHighOnesTheStore()
        {
            Phone.PlayerPastTheTutorial();
            GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating);
            Assert.True(Phone.RunUntil(() => Engine.FindActive("Star2") != null, 2f));
            // Two stars is a low mark, so the popup offers support; five stars switches it to the
            // store.
            Phone.Tap("Star2");
            string support = OpenedUrls(() => Phone.Tap("RatingSupportButton"));

            Phone.RunUntil(() => false, 1f);
            GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating);
            Assert.True(Phone.RunUntil(() => Engine.FindActive("Star5") != null, 2f));
            Phone.Tap("Star5");
            // On Android the store is named GOOGLE PLAY.
            Assert.Equal("GOOGLE PLAY", Phone.TextOf("RatingPopup/RateUsText"));
            string store = OpenedUrls(() => Phone.Tap("RatingStoreButton"));

            // OpenedUrls ends every address with a newline, hence the trailing \n.
            Assert.Equal("https://help.example/Support.aspx\n", support);
            Assert.Equal("market://details?id=com.example.islandgame\n", store);
        }

        [Fact]
        public void BackClosesTheMenusFirstThenAsksBeforeQuitting()
        {
            OpenSideMenu("SettingsButton");

            // The first back closes the settings menu but leaves the sliding side menu open.
            Back();
            Assert.False(SideMenu.Instance.LeftMenuIsOpen);
            Assert.True(SideMenu.Instance.DraggbleUI.IsOpen);
            Back();
            Assert.False(SideMenu.Instance.DraggbleUI.IsOpen);
            Assert.False(ExitPopup.Instance.gameObject.activeSelf);

            // With every menu closed, back opens the exit popup and the next back closes it.
            Back();
            Assert.Equal("EXIT", Phone.TextOf("ExitPopup/ExitButton"));
            Back();
            Assert.Null(Phone.TextOf("ExitPopup/ExitButton"));
            // This back reopens the popup; tapping Play dismisses it without asking the game to
            // quit.
            Back();
            Phone.Tap("PlayButton");
            Phone.RunUntil(() => false, 1f);
            Assert.Null(Phone.TextOf("ExitPopup/ExitButton"));
            Assert.False(Engine.QuitRequested);

            Back();
            // Only the exit button turns the popup into a quit request.
            Phone.Tap("ExitButton");
            Assert.True(Phone.RunUntil(() => Engine.QuitRequested, 3f));
        }

        #endregion

        #region Rules

        [Fact]
        public void AnAvatarInTheAtlasLastColumnTakesItsOwnCell()
        {
            AtlasManager atlas = new GameObject("AtlasManager").AddComponent<AtlasManager>();
            // Initialize must run before GetAvatarRect can answer.
            atlas.Initialize();

            // The fourth avatar ends the first row of the 4-column atlas.
            Assert.Equal(new Rect(0.75f, 0f, 0.25f, 0.2f), atlas.GetAvatarRect(3));
        }

        #endregion

        #region Helpers

        /// <summary>A player past the tutorial opens the side menu, then that button's menu.</summary>
        private static void OpenSideMenu(string button)
        {
            // PlayerPastTheTutorial is needed so no tutorial step holds the taps.
            Phone.PlayerPastTheTutorial();
            // A tap while the game's own calls are on their way is not taken: the player taps again.
            for (int i = 0; i < 5 && SideMenu.Instance.DraggbleUI.CurrentSlideProgress < 1; i++)
            {
                // At most five tries; each waits up to a second for the slide to finish, and the
                // loop stops once progress reaches 1.
                Phone.Tap("SideMenu");
                Phone.RunUntil(() => SideMenu.Instance.DraggbleUI.CurrentSlideProgress >= 1, 1f);
            }
            Phone.Tap(button);
            Assert.True(Phone.RunUntil(() => SideMenu.Instance.LeftMenuIsOpen, 2f));
            // One more second lets the menu's opening animation end before the caller taps inside
            // it.
            Phone.RunUntil(() => false, 1f);
        }

        /// <summary>The name popup, as the tutorial's end shows it, and the name typed on its keyboard.</summary>
        private static void TypeNameInTheNamePopup(string name)
        {
            Phone.PlayerPastTheTutorial();
            TutorialAssets.Instance.ShowEnterNamePopup();
            // TypeText is retried each frame until it reports success, within five seconds,
            // because the popup's keyboard appears only after the popup opens.
            Assert.True(Phone.RunUntil(() => Engine.TypeText(name), 5f));
            Engine.Run(0.5f, true);
        }

        private static void UsePromoCode(string code)
        {
            Phone.Tap("PromoCode");
            Engine.TypeText(code);
            // A short run lets the typed code reach the field before Submit reads it.
            Engine.Run(0.2f, true);
            Phone.Tap("SubmitPromoCode");
        }

        private static void Back()
        {
            // Escape is the Android back button in Unity.
            Engine.PressKey(KeyCode.Escape);
            Phone.RunUntil(() => false, 1f);
        }

        /// <summary>The addresses that the engine stand-in printed as opened while the action ran, one a line.</summary>
        private static string OpenedUrls(Action action)
        {
            // With no matching line the result is the empty string.
            string urls = string.Empty;
            foreach (string line in ServicesTests.Captured(action).Split('\n'))
            {
                if (line.StartsWith("[Application] OpenURL "))
                {
                    // The prefix is cut off, leaving just the address, one per line in the order
                    // opened.
                    urls += line.Substring("[Application] OpenURL ".Length) + "\n";
                }
            }
            return urls;
        }

        #endregion
    }
}
