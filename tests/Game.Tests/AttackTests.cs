using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using PirateKings.Input;
using Scripts.Web_Service;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The steal and the attack that a spin leads to, through the game's views and the server
    /// stand-in, the replay of one left unplayed, and the attack on a Facebook friend with its story and brag.
    /// </summary>
    public class AttackTests : IDisposable
    {
        public AttackTests()
        {
            Phone.StartServer();
        }

        public void Dispose()
        {
            Engine.Reset();
            Facebook.Unity.FB.LogOut();
        }

        /// <summary>The slots of the server stand-in's wheel that give an attack and a steal.</summary>
        private const int AttackSlot = 1;
        private const int StealSlot = 3;

        /// <summary>The last answer of that type from the server, as the game received it.</summary>
        private static Func<T> Last<T>() where T : BaseServerResponse
        {
            T last = null;
            CKMClient.Instance.OnServerResponse += response => last = response as T ?? last;
            return () => last;
        }

        /// <summary>Spins onto that slot with its cheat collider.</summary>
        private static void SpinTo(int slot)
        {
            Phone.Tap("Cheat" + slot);
            Phone.Tap("Button");
        }

        /// <summary>
        /// Runs until the attacked island's targets take taps; answers the name of one of them (the server stand-in's
        /// players keep what earlier attacks destroyed, so not every item is there to attack).
        /// </summary>
        private static string AtTheAttackedIsland()
        {
            Func<string> target = () => Enum.GetNames(typeof(IslandItemType)).Select(type => "AttackButton" + type)
                .FirstOrDefault(name => Engine.FindActive(name) != null);
            Assert.True(Phone.RunUntil(() => target() != null
                && LegacyInputManager.Instance.CurrentInputMode != InputMode.None, 20f), Phone.Screen());
            return target();
        }

        /// <summary>Closes the action popup and runs until the game is back at the wheel.</summary>
        private static void BackToTheWheel()
        {
            Phone.Tap("OKButton");
            Assert.True(Phone.RunUntil(() => TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Wheel
                && !TransitionManager.Instance.IsTransitioning, 10f), Phone.Screen());
        }

        [Fact]
        public void AStealSpinOffersThreeIslandsAndATapStealsFromItsOwnerAmongThemTheCashKing()
        {
            Phone.PlayerPastTheTutorial(true);
            Func<StealResponse> steal = Last<StealResponse>();
            string cashKing = CKMClient.Instance.LatestPlayerImage.CashKing.Name;
            int cashKingCash = CKMClient.Instance.LatestPlayerImage.CashKingCash;

            string log = ServicesTests.Captured(() =>
            {
                SpinTo(StealSlot);
                Assert.True(Phone.RunUntil(() => Engine.FindActive("StealButton1") != null
                    && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.Steal, 20f), Phone.Screen());
                Phone.Tap("StealButton1");
                Assert.True(Phone.RunUntil(() => Phone.TextOf("ActionPopup/MessageText") != null, 20f), Phone.Screen());
            });
            Assert.DoesNotContain("[Exception]", log);

            StealResponse answer = steal();
            SimplePlayer victim = answer.IslandIdentities[0];
            Assert.Equal(string.Format("You stole ${0:n0}\nfrom {1}!", answer.StolenAmount, victim.Name), Phone.TextOf("ActionPopup/MessageText"));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == answer.PlayerState.Cash.ToString("N0"), 5f), Phone.Screen());
            Assert.Equal(answer.StolenAmount.ToString("N0"), Phone.TextOf("StealIsland1/Cash/Text"));
            Assert.Equal(victim.Name, Phone.TextOf("IslandAvatars/StealAvatar1/Name"));
            Assert.Equal(cashKing, answer.IslandIdentities[answer.CashKingIndex].Name);
            Assert.Equal(answer.CashKingIndex == 0, answer.StolenAmount == cashKingCash);
            Assert.Equal(answer.CashKingIndex == 0, GUIManager.Instance.FoundCashKing.IsVisible);
            BackToTheWheel();
        }

        [Fact]
        public void AnAttackSpinLeadsToTheTargetsIslandAndATapOnAnItemFiresAtIt()
        {
            Phone.PlayerPastTheTutorial(true);
            Func<AttackResponse> attack = Last<AttackResponse>();

            SpinTo(AttackSlot);
            string item = AtTheAttackedIsland();
            string target = Phone.TextOf("AttackMenu/TargetName");
            Phone.Tap(item);
            Assert.True(Phone.RunUntil(() => Phone.TextOf("ActionPopup/MessageText") != null, 20f), Phone.Screen());

            AttackResponse answer = attack();
            string message = Phone.TextOf("ActionPopup/MessageText");
            string[] starts = { target + " blocked your", "You damaged " + target, "You destroyed " + target };
            Assert.StartsWith(starts[(int)answer.Result], message);
            Assert.Contains(answer.GoldGained.ToString("N0"), message);
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == answer.PlayerState.Cash.ToString("N0"), 5f), Phone.Screen());
            BackToTheWheel();
        }

        [Fact]
        public void AnAttackLeftUnplayedIsReplayedAtTheNextLoginAndNotAfterItIsPlayed()
        {
            Phone.PlayerPastTheTutorial(true);
            SpinTo(AttackSlot);
            AtTheAttackedIsland();
            string target = Phone.TextOf("AttackMenu/TargetName");

            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.NotNull(LoginResponseContainer.LoginResponse.StoredAttackOrSteal);
            string replayedItem = AtTheAttackedIsland();
            Assert.Equal(target, Phone.TextOf("AttackMenu/TargetName"));
            Phone.Tap(replayedItem);
            Assert.True(Phone.RunUntil(() => Phone.TextOf("ActionPopup/MessageText") != null, 20f), Phone.Screen());

            Phone.Boot(false);
            Assert.True(Phone.RunUntil(Phone.InMainLevel, Phone.LoginSeconds), Phone.Screen());
            Assert.Null(LoginResponseContainer.LoginResponse.StoredAttackOrSteal);
        }

        /// <summary>
        /// A player past the tutorial whom a computer player raids after a second away; his next spin (on a cash
        /// slot) brings the news of it; answers the news.
        /// </summary>
        private static NewsItem RaidedPlayerSpins()
        {
            Phone.PlayerPastTheTutorial(true);
            Func<SpinWheelResponse> spin = Last<SpinWheelResponse>();
            int firstRaid = PlayerStore.FirstRaidSeconds;
            PlayerStore.FirstRaidSeconds = 1;
            try
            {
                Phone.RunUntil(() => false, 2f);
                SpinTo(0);
                Assert.True(Phone.RunUntil(() => Phone.TextOf("ActionPopup/MessageText") != null, 10f), Phone.Screen());
            }
            finally
            {
                PlayerStore.FirstRaidSeconds = firstRaid;
            }
            Assert.True(Phone.RunUntil(() => !Wheel.Instance.IsSpinning && !WheelAnimationManager.Instance.IsPlaying(), 10f));
            return spin().News.Last();
        }

        [Fact]
        public void ARaidWhilePlayingShowsWhoRobbedThePlayerAndTheCashLeft()
        {
            NewsItem raid = RaidedPlayerSpins();
            Assert.Equal(NewsType.Steal, raid.Type);
            Assert.Equal(string.Format("{0} just stole\n${1:N0} from you!", raid.ByWhom.Name, raid.StealData.StolenAmount),
                Phone.TextOf("ActionPopup/MessageText"));
            Assert.True(Phone.RunUntil(() => Phone.TextOf("Hud/TopMenuCash") == CKMClient.Instance.LatestPlayerImage.Cash.ToString("N0"), 5f), Phone.Screen());
        }

        [Fact]
        public void TheRevengeListOfAnAttackOffersTheRaiderAndATapOnHimMakesHimTheTarget()
        {
            string raider = RaidedPlayerSpins().ByWhom.Name;
            SpinTo(AttackSlot);
            AtTheAttackedIsland();
            Assert.Equal(raider, Phone.TextOf("AttackMenu/RevengeHolder/revengeContainer/AttackItemPrefab(Clone)#1/NameText"));

            Phone.Tap("AttackMenu/RevengeHolder/revengeContainer/AttackItemPrefab(Clone)#1/AttackButton");
            // The random target may bear the raider's name: the target is the raider once he is of the revenge type.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("AttackMenu/TargetName") == raider
                && OtherPlayerIslandManager.Instance.CurrentPlayer.PlayerType == SimplePlayer.SimplePlayerType.Revenge, 10f), Phone.Screen());
            Func<AttackResponse> attack = Last<AttackResponse>();
            Phone.Tap(AtTheAttackedIsland());
            Assert.True(Phone.RunUntil(() => attack() != null, 10f), Phone.Screen());
        }

        [Fact]
        public void TheFriendsListOfAnAttackOffersTheFacebookFriendsAndATapOnOneAttacksHimWithAStoryAndABrag()
        {
            Phone.FreshInstallUpToTheChoice();
            Phone.Tap("LoginButton");
            Assert.True(Phone.RunUntil(() => Phone.InMainLevel() && FacebookProxy.Instance.IsLoggedIn, Phone.LoginSeconds), Phone.Screen());
            Assert.True(Phone.RunUntil(() => Engine.FindActive("FirstTimeMessage") != null, 5f), Phone.Screen());
            Phone.FirstSpin();
            SpinTo(AttackSlot);
            AtTheAttackedIsland();

            Phone.Tap("FriendsButton");
            string me = GameManager.Instance.PlayerMetadata.Name;
            string rows = "AttackMenu/FriendsHolder/friendsContainer/AttackItemPrefab(Clone)#";
            Assert.True(Phone.RunUntil(() => Phone.TextOf(rows + "0/NameText") != null && TopMenu.Instance.IsContentOpen, 5f), Phone.Screen());
            string row = Enumerable.Range(0, LoginResponseContainer.LoginResponse.FriendScores.Length)
                .Select(i => rows + i + "/").First(path => Phone.TextOf(path + "NameText") != me);
            string friend = Phone.TextOf(row + "NameText");
            Phone.Tap(row + "AttackButton");
            // The random target may bear the friend's name: the target is the friend once he is of that type.
            Assert.True(Phone.RunUntil(() => Phone.TextOf("AttackMenu/TargetName") == friend
                && OtherPlayerIslandManager.Instance.CurrentPlayer.PlayerType == SimplePlayer.SimplePlayerType.Friend, 10f), Phone.Screen());
            string friendsItem = AtTheAttackedIsland();
            int before = ServicesTests.ServiceLogLines("facebook").Length;
            Phone.Tap(friendsItem);
            Assert.True(Phone.RunUntil(() => Engine.FindActive("BragButton") != null, 20f), Phone.Screen());
            Assert.Contains(friend, Phone.TextOf("ActionPopup/MessageText"));

            // The attack's Open Graph story, then the brag on the friend's wall, through the Facebook stand-in.
            Func<string, JObject> lastPost = call => ServicesTests.ServiceLogLines("facebook").Skip(before).Select(JObject.Parse)
                .LastOrDefault(line => (string)line["call"] == call);
            Assert.True(Phone.RunUntil(() => lastPost("opengraph") != null, 5f));
            Assert.EndsWith(":attack", (string)lastPost("opengraph")["payload"]["action"]);
            Assert.Equal(friend.Replace(" ", "%20"), (string)lastPost("opengraph")["payload"]["parameters"]["target"]);
            Phone.Tap("BragButton");
            Assert.True(Phone.RunUntil(() => lastPost("feedshare") != null, 5f));
            Assert.Equal(OtherPlayerIslandManager.Instance.CurrentPlayer.FBID.ToString(), (string)lastPost("feedshare")["payload"]["to"]);
        }

        [Fact]
        public void TheLoadingIconShownUnderAnotherParentTakesItsLocalPositionThere()
        {
            // The icon moves under another parent (the top menu's wood background as an attacked island
            // loads); a local position is then taken under that parent.
            GameObject iconObject = new GameObject("LoadingIcon");
            iconObject.SetActive(false);
            LoadingIcon icon = iconObject.AddComponent<LoadingIcon>();
            icon.Icon = new GameObject("Icon", typeof(MeshRenderer)).transform;
            icon.PercentageText = new GameObject("PercentageText").AddComponent<exSpriteFont>();
            Transform wood = new GameObject("WoodBackground").transform;
            wood.position = new Vector3(5f, 0f, 0f);

            icon.Show(new Vector3(1f, 2f, 0f), true, wood);

            Assert.Same(wood, icon.transform.parent);
            Assert.Equal(new Vector3(1f, 2f, 0f), icon.transform.localPosition);
        }
    }
}
