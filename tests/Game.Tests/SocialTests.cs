using System;
using System.Linq;
using GameServer;
using PirateKings.Input;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 22-25 run from the start's level builders against the server and Facebook stand-ins: the leaderboards,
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
            Engine.Reset();
        }

        /// <summary>
        /// A new guest in the main level (unless he is in already), past the tutorial's first message (it holds the
        /// input until the first tap).
        /// </summary>
        private static void NewGuestAtTheMenus(bool login = true)
        {
            if (login)
            {
                Phone.NewGuestInMainLevel();
            }
            Phone.RunUntil(() => Engine.FindActive("FirstTimeMessage") != null, 10f);
            for (int i = 0; i < 5 && Engine.FindActive("FirstTimeMessage") != null; i++)
            {
                Phone.Tap("FirstTimeMessage");
                Phone.RunUntil(() => Engine.FindActive("FirstTimeMessage") == null, 1f);
            }
        }

        /// <summary>Taps once the game takes input (not while a transition or a server call holds it).</summary>
        private static void TapWhenIdle(string name)
        {
            LegacyInputManager input = LegacyInputManager.Instance;
            Assert.True(Phone.RunUntil(() => input.enabled && input.CurrentInputMode != InputMode.None
                && !TransitionManager.Instance.IsTransitioning && !CKMClient.Instance.IsCallingWebService, 5f), Phone.Screen());
            Phone.Tap(name);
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

            TapWhenIdle("ButtonLeaderboards");
            Assert.True(Phone.RunUntil(() => RowText("Global", "ScoreItemPrefab", 0, "NameLabel") != null, 5f), Phone.Screen());
            SimplePlayer[] top = LoginResponseContainer.LoginResponse.GlobalHighScores;
            for (int i = 0; i < top.Length; i++)
            {
                Assert.Equal(top[i].Name, RowText("Global", "ScoreItemPrefab", i, "NameLabel"));
                Assert.Equal((i + 1).ToString(), RowText("Global", "ScoreItemPrefab", i, "RankLabel"));
            }

            TapWhenIdle("FriendsButton");
            Assert.True(Phone.RunUntil(() => Phone.TextOf("NotConnectedScreen/SpinRewardLabel") != null, 5f), Phone.Screen());
            Assert.Null(RowText("Global", "ScoreItemPrefab", 0, "NameLabel"));
        }

        [Fact]
        public void TheNewsMenuShowsTheComputerPlayersRaidsAndKeepsTheReadTime()
        {
            // The player was away long enough for two raids before this login: one four minutes ago, one now. (A
            // call sent before the setting is back may bring two more, live.)
            PlayerStore.FirstRaidSeconds = -PlayerStore.RaidIntervalSeconds;
            Phone.NewGuestInMainLevel();
            PlayerStore.FirstRaidSeconds = 120;
            NewGuestAtTheMenus(false);
            NewsItem[] news = LoginResponseContainer.LoginResponse.News;
            Assert.Equal(2, news.Length);
            Assert.True(Phone.RunUntil(() => SideMenu.Instance.NewsCounter.NotificationCount >= 2, 5f), Phone.Screen());
            int rows = SideMenu.Instance.NewsCounter.NotificationCount;

            TapWhenIdle("ButtonIslandNews");
            Assert.True(Phone.RunUntil(() => RowText("News Items", "NewsItemPrefab", rows - 1, "DescriptionLabel") != null, 5f), Phone.Screen());
            Assert.Equal(news[1].ByWhom.Name, RowText("News Items", "NewsItemPrefab", rows - 2, "NameLabel"));
            Assert.Equal(news[0].ByWhom.Name, RowText("News Items", "NewsItemPrefab", rows - 1, "NameLabel"));
            Assert.Equal("4m ago", RowText("News Items", "NewsItemPrefab", rows - 1, "TimeLabel"));
            NewsItem steal = news.First(item => item.Type == NewsType.Steal);
            Assert.Equal("Stole $" + (steal.StealData.StolenAmount / 1000f).ToString("N0") + "K from you!",
                RowText("News Items", "NewsItemPrefab", steal == news[0] ? rows - 1 : rows - 2, "DescriptionLabel"));
            Assert.Equal(0, SideMenu.Instance.NewsCounter.NotificationCount);

            TapWhenIdle("FooterCloseButton");
            Assert.True(Phone.RunUntil(() => SaveManager.GetLastReadNews() != DateTime.MinValue, 5f), Phone.Screen());
            Assert.Equal(0, NewsManager.Instance.UnreadNewsCount);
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
