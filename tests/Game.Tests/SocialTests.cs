using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The social jobs run from the start's level builders against the server and Facebook stand-ins: the leaderboards,
    /// the news of the computer players' raids, inviting Facebook friends, connecting and disconnecting Facebook;
    /// and the rules they rest on (the unread count, the invite filter, the full-invite bonus).
    /// </summary>
    public class SocialTests : IDisposable
    {
        public SocialTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            PlayerStore.FirstRaidSeconds = 120;
            PlayerStore.RaidIntervalSeconds = 240;
            Facebook.Unity.FB.LogOut();
            Engine.Reset();
        }

        /// <summary>
        /// A new guest who played the tutorial (its first message spins the wheel, whose result would lead him away)
        /// and starts the game again: in the main level, at the menus.
        /// </summary>
        private static void NewGuestAtTheMenus()
        {
            Phone.NewGuestInMainLevel();
            SaveManager.BoughtTutorialItem = true;
            StartAgain();
        }

        /// <summary>The game is started again (the same install) and logs the player in.</summary>
        private static void StartAgain()
        {
            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
        }

        /// <summary>The texts of that name in a list's rows, from the top.</summary>
        private static string[] RowTexts(string list, string prefab, int rows, string text)
        {
            return Enumerable.Range(0, rows).Select(row => RowText(list, prefab, row, text)).ToArray();
        }

        /// <summary>
        /// The settings' connect button: the game loads again and logs in with the Facebook stand-in's user. Answers
        /// the player's state before.
        /// </summary>
        private static Player ConnectFacebook()
        {
            OpenTheSettings();
            Player before = CKMClient.Instance.LatestPlayerImage;
            Assert.True(TapUntil("FacebookLoginButton", () => Application.loadedLevel == 0), Phone.Screen());
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && FacebookProxy.Instance.IsLoggedIn, Phone.LoginSeconds), Phone.Screen());
            // Should the tutorial's first message come again, it takes the first tap.
            if (Phone.RunUntil(() => Engine.FindActive("FirstTimeMessage") != null, 5f))
            {
                Phone.Tap("FirstTimeMessage");
            }
            return before;
        }

        /// <summary>The side menu slides open, and its settings button opens the settings beside it.</summary>
        private static void OpenTheSettings()
        {
            Assert.True(TapUntil("SideMenu", () => SideMenu.Instance.DraggbleUI.CurrentSlideProgress >= 1), Phone.Screen());
            Assert.True(TapUntil("SettingsButton", () => SideMenu.Instance.LeftMenuIsOpen), Phone.Screen());
        }

        /// <summary>Taps (again, should the game have been busy) until the condition holds; answers whether it did.</summary>
        private static bool TapUntil(string name, Func<bool> condition)
        {
            for (int i = 0; i < 3; i++)
            {
                Phone.TapWhenIdle(name);
                if (Phone.RunUntil(condition, 5f))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The text of the row of that index in a list, or null.</summary>
        private static string RowText(string list, string prefab, int row, string text)
        {
            return Phone.TextOf(list + "/" + prefab + "(Clone)#" + row + "/" + text);
        }

        [Fact]
        public void TheLeaderboardsRankTheServersTopPlayersAndAskAGuestToConnectForFriends()
        {
            NewGuestAtTheMenus();

            Assert.True(TapUntil("ButtonLeaderboards", () => RowText("Global", "ScoreItemPrefab", 0, "NameLabel") != null), Phone.Screen());
            SimplePlayer[] top = LoginResponseContainer.LoginResponse.GlobalHighScores;
            for (int i = 0; i < top.Length; i++)
            {
                Assert.Equal(top[i].Name, RowText("Global", "ScoreItemPrefab", i, "NameLabel"));
                Assert.Equal((i + 1).ToString(), RowText("Global", "ScoreItemPrefab", i, "RankLabel"));
            }

            Phone.TapWhenIdle("FriendsButton");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("NotConnectedScreen/SpinRewardLabel") != null, 5f), Phone.Screen());
            Assert.Null(RowText("Global", "ScoreItemPrefab", 0, "NameLabel"));
        }

        [Fact]
        public void AGuestsInviteOffersTheFacebookConnectPopupWhoseButtonLogsInWithFacebook()
        {
            NewGuestAtTheMenus();

            Assert.True(TapUntil("SideMenu", () => SideMenu.Instance.DraggbleUI.CurrentSlideProgress >= 1), Phone.Screen());
            Assert.True(TapUntil("ButtonInvite", () => Engine.FindActive("GUIManager/FacebookConnectPopup/FacebookButton") != null), Phone.Screen());
            Phone.TapWhenIdle("GUIManager/FacebookConnectPopup/FacebookButton");
            Assert.True(Phone.RunUntil(() => Application.loadedLevel == 0, 5f), Phone.Screen());
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && FacebookProxy.Instance.IsLoggedIn, Phone.LoginSeconds), Phone.Screen());
            Assert.True(LoginResponseContainer.LoginResponse.IsConnectedToFacebook);
        }

        [Fact]
        public void TheNewsMenuShowsTheComputerPlayersRaidsAndKeepsTheReadTime()
        {
            // The player was away long enough for two raids before he starts again: one four minutes ago, one now.
            // (A call sent before the setting is back may bring two more, live.)
            NewGuestAtTheMenus();
            PlayerStore.FirstRaidSeconds = -PlayerStore.RaidIntervalSeconds;
            StartAgain();
            PlayerStore.FirstRaidSeconds = 120;
            NewsItem[] news = LoginResponseContainer.LoginResponse.News;
            Assert.True(news.Length >= 2);
            Assert.True(Phone.RunUntil(() => SideMenu.Instance.NewsCounter.NotificationCount >= news.Length, 5f), Phone.Screen());
            int rows = SideMenu.Instance.NewsCounter.NotificationCount;

            Assert.True(TapUntil("ButtonIslandNews", () => RowText("News Items", "NewsItemPrefab", rows - 1, "DescriptionLabel") != null), Phone.Screen());
            NewsItem oldest = news.OrderBy(item => item.SecondsAgo).Last();
            Assert.Equal(oldest.ByWhom.Name, RowText("News Items", "NewsItemPrefab", rows - 1, "NameLabel"));
            Assert.Equal("4m ago", RowText("News Items", "NewsItemPrefab", rows - 1, "TimeLabel"));
            NewsItem steal = news.First(item => item.Type == NewsType.Steal);
            Assert.Contains("Stole $" + (steal.StealData.StolenAmount / 1000f).ToString("N0") + "K from you!",
                RowTexts("News Items", "NewsItemPrefab", rows, "DescriptionLabel"));
            Assert.Equal(0, SideMenu.Instance.NewsCounter.NotificationCount);

            Phone.TapWhenIdle("FooterCloseButton");
            Assert.True(Phone.RunUntil(() => SaveManager.GetLastReadNews() != DateTime.MinValue, 5f), Phone.Screen());
            Assert.Equal(0, NewsManager.Instance.UnreadNewsCount);
        }

        [Fact]
        public void ConnectingFacebookInTheSettingsLogsInAgainAndTheIslandShowsTheBonusTheServerGranted()
        {
            // A guest who spun, so the login that grants the bonus queues its popup for his island.
            Phone.PlayerPastTheTutorial(true);
            LoginResponse guest = LoginResponseContainer.LoginResponse;

            // The guest's account takes the Facebook user (and the bonus) unless the user has an account already.
            Player before = ConnectFacebook();
            LoginResponse login = LoginResponseContainer.LoginResponse;
            Assert.True(login.IsConnectedToFacebook);
            Assert.Equal(login.DidReceiveFBBonus, login.Key == guest.Key);
            if (login.DidReceiveFBBonus)
            {
                Assert.Equal(before.Spins + guest.Variables.fb_connect_spin_bonus, login.PlayerState.Spins);
                Assert.Equal(before.Cash + guest.Variables.fb_connect_cash_bonus, login.PlayerState.Cash);
                Assert.True(TapUntil("IslandNavButton", () => Phone.TextOf("FacebookConnectPopup/SpinRewardText") != null), Phone.Screen());
                Assert.Equal(guest.Variables.fb_connect_spin_bonus + " Spins added!", Phone.TextOf("FacebookConnectPopup/SpinRewardText"));
                Assert.True(TapUntil("GUIManager/FacebookConnectPopup/PlayButton", () => Phone.TextOf("FacebookConnectPopup/SpinRewardText") == null), Phone.Screen());
            }
        }

        [Fact]
        public void DisconnectingFacebookInTheSettingsLogsOut()
        {
            NewGuestAtTheMenus();
            ConnectFacebook();
            OpenTheSettings();
            Assert.True(TapUntil("FacebookDisconnectButton", () => Phone.TextOf("MessagePopup/ConfirmButton/Text") == "DISCONNECT"), Phone.Screen());
            Phone.TapWhenIdle("GUIManager/MessagePopup/ConfirmButton");
            Assert.True(Phone.RunUntil(() => Engine.FindActive("PlayButton") != null, Phone.LoginSeconds), Phone.Screen());
            Assert.False(SaveManager.IsConnectedToFacebook);
        }

        [Fact]
        public void InvitingAllFriendsSavesThemAndTheServerGivesTheBonusSpins()
        {
            NewGuestAtTheMenus();
            ConnectFacebook();
            int spins = CKMClient.Instance.LatestPlayerImage.Spins;
            string[] friends = FacebookProxy.Instance.NonPlayingFriends.Select(friend => friend.FullName).OrderBy(name => name).ToArray();
            Assert.True(TapUntil("ButtonInvite", () => RowText("Content Holder", "InviteItemPrefab", friends.Length - 1, "FriendNameLabel") != null), Phone.Screen());
            for (int i = 0; i < friends.Length; i++)
            {
                Assert.Equal(friends[i], RowText("Content Holder", "InviteItemPrefab", i, "FriendNameLabel"));
            }

            Phone.TapWhenIdle("InviteItemPrefab(Clone)#1");
            Assert.Equal("1 selected", Phone.TextOf("InvitePopup/SelectedAmount"));
            Phone.TapWhenIdle("listFilterTextInput");
            Engine.TypeText(friends[0].Substring(0, 3).ToUpper());
            Assert.True(Phone.RunUntil(() => RowText("Content Holder", "InviteItemPrefab", 1, "FriendNameLabel") == null, 5f), Phone.Screen());
            Assert.Equal(friends[0], RowText("Content Holder", "InviteItemPrefab", 0, "FriendNameLabel"));
            Phone.TapWhenIdle("listFilterTextInput");
            Engine.TypeText(string.Empty);
            Assert.True(Phone.RunUntil(() => RowText("Content Holder", "InviteItemPrefab", friends.Length - 1, "FriendNameLabel") != null, 5f), Phone.Screen());
            Phone.TapWhenIdle("selectAllNoneButton");
            Assert.Equal(friends.Length + " selected", Phone.TextOf("InvitePopup/SelectedAmount"));

            Phone.TapWhenIdle("SendInvitesButton");
            Assert.True(Phone.RunUntil(() => CKMClient.Instance.LatestPlayerImage.Spins > spins, 10f), Phone.Screen());
            Assert.Equal(spins + LoginResponseContainer.LoginResponse.Variables.invite_all_spins_amount_bonus, CKMClient.Instance.LatestPlayerImage.Spins);
            Assert.Equal(friends, SaveManager.InvitedFriends.OrderBy(name => name).ToArray());
            Assert.True(InvitePopup.Instance.DidInviteAll);
            Assert.Equal(friends.Length + "/" + friends.Length + " Friends", Phone.TextOf("InvitePopup/SelectedFriendsText"));
        }

        [Fact]
        public void OnlyNewsNewerThanTheLastReadTimeOrReceivedWhilePlayingIsUnread()
        {
            NewGuestAtTheMenus();
            NewsManager.Instance.MarkAllNewsAsRead();
            Engine.Run(2f, true);
            SimplePlayer friend = LoginResponseContainer.LoginResponse.GlobalHighScores[0];
            NewsItem before = new NewsItem { Type = NewsType.FriendFinishIsland, ByWhom = friend, SecondsAgo = 60 };
            NewsItem after = new NewsItem { Type = NewsType.FriendFinishIsland, ByWhom = friend, SecondsAgo = 0 };
            int counted = -1;
            NewsManager.Instance.OnProcessNews += (news, unread, live, seconds) => counted = unread;

            NewsManager.Instance.ProcessNews(new[] { before, after });
            Assert.Equal(1, counted);
            NewsManager.Instance.ProcessNews(new[] { before }, true);
            Assert.Equal(1, counted);
            Assert.Equal(2, NewsManager.Instance.UnreadNewsCount);
        }
    }
}
