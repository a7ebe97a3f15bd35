using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the social jobs need of the main scene: the side menu's leaderboards, news and invite buttons, the top
    /// menu's parts and the room its lists take, the leaderboards' tabs and rows, the Facebook connect and
    /// no-friends screens, and the news rows. Their texts are set on their scripts by hand, under names no other
    /// script's field has, so that no other script takes them for its own.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>How far below the top menu's content its fold sits: room for six rows of a list.</summary>
        private const float TopMenuListHeight = 700f;

        #endregion

        #region Social

        static partial void WireSocial()
        {
            GameObject sideMenu = GameObject.Find("SideMenu");
            SideMenuButton(sideMenu, "ButtonLeaderboards", "ButtonClickLeaderboards");
            SideMenuButton(sideMenu, "ButtonIslandNews", "ButtonClickIslandNews");
            SideMenuButton(sideMenu, "ButtonInvite", "ButtonClickInvite");

            // The top menu: its scroll, title and icon background, its fold below the list's room, with the footer
            // button that closes it. Opening and switching its content plays sounds (no clips here).
            GameObject topMenu = GameObject.Find("TopMenu");
            TopMenu menu = topMenu.GetComponent<TopMenu>();
            menu.Scroll = Child(topMenu, "TopMenuScroll", typeof(BoxCollider), typeof(MoveTween)).transform;
            menu.Title = ChildText(topMenu, "TopMenuTitle");
            menu.IconBackground = Child(topMenu, "TopMenuIconBackground", typeof(MeshRenderer), typeof(tk2dSprite));
            Transform scrollFold = topMenu.transform.Find("ScrollFold");
            scrollFold.localPosition = new Vector3(0f, -TopMenuListHeight, 0f);
            Button(scrollFold.gameObject, "FooterCloseButton", typeof(UIButton), topMenu, "Close");
            GameObject.Find("AudioManager").GetComponent<AudioManager>().SoundFX = new AudioClip[0];

            // The leaderboards: the friends and global tabs, and the row of a ranked player.
            GameObject leaderboards = GameObject.Find("Leaderboards");
            TopButton friends = Button(leaderboards, "FriendsButton", typeof(TopButton), leaderboards, "ShowFriends").GetComponent<TopButton>();
            TopButton global = Button(leaderboards, "GlobalButton", typeof(TopButton), leaderboards, "ShowTopPlayers").GetComponent<TopButton>();
            friends.ConnectedButtons = new[] { global };
            global.ConnectedButtons = new[] { friends };
            PlayerAvatar avatar;
            ScoreItem score = ListRow(leaderboards, "ScoreItemPrefab", typeof(ScoreItem), out avatar).GetComponent<ScoreItem>();
            score.Avatar = avatar;
            score.NameText = ChildText(score.gameObject, "NameLabel");
            score.PointsText = ChildText(score.gameObject, "PointsLabel");
            score.RankText = ChildText(score.gameObject, "RankLabel");
            Child(score.gameObject, "RankFill", typeof(MeshRenderer), typeof(tk2dSprite));
            Child(score.gameObject, "Trophy", typeof(MeshRenderer), typeof(tk2dSprite));

            // The friends tab's screens for a player without Facebook (connect) and without friends (invite), in
            // the top menu's content.
            GameObject facebookDisplay = GameObject.Find("TopFacebookDisplay");
            facebookDisplay.transform.SetParent(topMenu.transform, false);
            TopFacebookDisplay display = facebookDisplay.GetComponent<TopFacebookDisplay>();
            GameObject notConnected = Child(facebookDisplay, "NotConnectedScreen");
            display.SpinRewardText = ChildText(notConnected, "SpinRewardLabel");
            display.CashRewardText = ChildText(notConnected, "CashRewardLabel");
            display.StarRewardText = ChildText(notConnected, "StarRewardLabel");
            display.BottleSpinLabel = ChildText(notConnected, "BottleSpinsLabel");
            Button(notConnected, "ConnectButton", typeof(UIButton), topMenu, "LoginToFacebook");
            GameObject noFriends = Child(facebookDisplay, "NoFriendsScreen");
            display.SpinAmount = ChildText(noFriends, "InviteSpinsLabel");
            Button(noFriends, "InviteFriendsButton", typeof(UIButton), topMenu, "InviteFriends");

            // The news: a row of one news item.
            NewsMenuItem news = ListRow(GameObject.Find("NewsMenu"), "NewsItemPrefab", typeof(NewsMenuItem), out avatar).GetComponent<NewsMenuItem>();
            news.Avatar = avatar;
            news.NameText = ChildText(news.gameObject, "NameLabel");
            news.TimeText = ChildText(news.gameObject, "TimeLabel");
            news.DescriptionText = ChildText(news.gameObject, "DescriptionLabel");
            news.Icon = Child(news.gameObject, "NewsIcon", typeof(MeshRenderer), typeof(tk2dSprite)).GetComponent<tk2dSprite>();
        }

        /// <summary>A button (UIButton or a kind of it) that sends the function to the target when released.</summary>
        private static GameObject Button(GameObject parent, string name, System.Type type, GameObject target, string function)
        {
            GameObject go = Child(parent, name, typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), type);
            UIButton button = (UIButton)go.GetComponent(type);
            button.Target = target;
            button.Function = function;
            return go;
        }

        /// <summary>
        /// The prefab of a list's row: its three-slice background, and the avatar of the player it shows, with the
        /// avatar's rank and name. Like a prefab asset, the row itself is switched on, so that each copy wakes as it
        /// is made (the lists fill their rows while hidden); the holder it waits in is switched off.
        /// </summary>
        private static GameObject ListRow(GameObject parent, string name, System.Type type, out PlayerAvatar avatar)
        {
            GameObject row = Child(Prefab(parent, name + "Holder"), name, typeof(BoxCollider), typeof(Resizable3Slice), type);
            avatar = Avatar(row, "Avatar").GetComponent<PlayerAvatar>();
            avatar.RankText = ChildText(avatar.gameObject, "AvatarRankLabel");
            avatar.Name = ChildText(avatar.gameObject, "AvatarNameLabel");
            return row;
        }

        /// <summary>A text under a parent.</summary>
        private static exSpriteFont ChildText(GameObject parent, string name)
        {
            return Child(parent, name, typeof(exSpriteFont)).GetComponent<exSpriteFont>();
        }

        #endregion
    }
}
