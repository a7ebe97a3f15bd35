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

        /// <summary>The rows the invite popup's content has room for (a row is as tall as a sprite).</summary>
        private const float InviteListRows = 6f;

        /// <summary>The side of the invite popup's middle area, where a tap on a friend's row marks him.</summary>
        private const float InviteAreaSize = 2000f;

        #endregion

        #region Social

        static partial void WireSocial()
        {
            GameObject sideMenu = GameObject.Find("SideMenu");
            SideMenuButton(sideMenu, "ButtonLeaderboards", "ButtonClickLeaderboards");
            SideMenuButton(sideMenu, "ButtonIslandNews", "ButtonClickIslandNews");
            SideMenuButton(sideMenu, "ButtonInvite", "ButtonClickInvite");

            // The top menu: its scroll, title and icon background (its fold and footer button are the store's).
            GameObject topMenu = GameObject.Find("TopMenu");
            TopMenu menu = topMenu.GetComponent<TopMenu>();
            menu.Scroll = Child(topMenu, "TopMenuScroll", typeof(BoxCollider), typeof(MoveTween)).transform;
            menu.Title = ChildText(topMenu, "TopMenuTitle");
            menu.IconBackground = Child(topMenu, "TopMenuIconBackground", typeof(MeshRenderer), typeof(tk2dSprite));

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

            // Facebook from inside the game: the settings' connect and disconnect buttons (the message popup's confirm
            // button, the profile's, disconnects), and the profile's own connect button and picture.
            GameObject gui = GameObject.Find("GUIManager");
            GameObject settings = GameObject.Find("SettingsMenu");
            SettingsMenu settingsMenu = settings.GetComponent<SettingsMenu>();
            settingsMenu.LoginButton = Button(settings, "FacebookLoginButton", typeof(UIButton), gui, "ConnectToFacebook").GetComponent<UIButton>();
            settingsMenu.DisconnectButton = Button(settings, "FacebookDisconnectButton", typeof(UIButton), gui, "ShowFacebookDisconnectPopup").GetComponent<UIButton>();
            GameObject profile = GameObject.Find("Profile");
            Button(profile, "FacebookLoginButton", typeof(UIButton), gui, "ConnectToFacebook");
            Child(profile, "ProfilePicture", typeof(MeshFilter), typeof(MeshRenderer));

            // The invite popup: the friends list in its content (tall enough for the stand-in's friends), the area
            // where a tap marks a friend, the name filter with select all or none, the send and collect buttons,
            // the present, and the row of one friend.
            GameObject invite = GameObject.Find("InvitePopup");
            InvitePopup popup = invite.GetComponent<InvitePopup>();
            popup.ContentSprite = Child(invite, "InviteContent", typeof(MeshRenderer), typeof(tk2dSprite)).GetComponent<tk2dSprite>();
            popup.ContentSprite.scale = new Vector3(1f, InviteListRows, 1f);
            BoxCollider middle = Child(invite, "InviteMiddleArea").AddComponent<BoxCollider>();
            middle.size = new Vector3(InviteAreaSize, InviteAreaSize, InviteAreaSize);
            popup.MiddleCollider = middle;
            GameObject filter = Child(invite, "filterSectionContainer");
            Child(filter, "listFilterTextInput", typeof(RectTransform), typeof(UnityEngine.UI.InputField));
            Child(filter, "visibleInputText", typeof(RectTransform), typeof(UnityEngine.UI.Text));
            ChildText(Button(filter, "selectAllNoneButton", typeof(DynamicButton), invite, "ClickSelectAllNone"), "selectAllNoneButtonText");
            popup.InviteButton = Button(invite, "SendInvitesButton", typeof(UIButton), invite, "SendClicked").GetComponent<UIButton>();
            popup.CollectButton = Button(invite, "CollectGiftButton", typeof(DynamicButton), invite, "Close").GetComponent<DynamicButton>();
            popup.Present = Child(invite, "InvitePresent", typeof(ShakingObject));
            GameObject friendRow = Child(Prefab(invite, "InviteItemPrefabHolder"), "InviteItemPrefab", typeof(BoxCollider), typeof(InviteItem));
            InviteItem friend = friendRow.GetComponent<InviteItem>();
            popup.InviteItemPrefab = friend;
            friend.NameText = Child(friendRow, "FriendNameLabel", typeof(RectTransform), typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            friend.SpinAmount = ChildText(friendRow, "FriendSpinsLabel");

            // The news: a row of one news item.
            NewsMenuItem news = ListRow(GameObject.Find("NewsMenu"), "NewsItemPrefab", typeof(NewsMenuItem), out avatar).GetComponent<NewsMenuItem>();
            news.Avatar = avatar;
            news.NameText = ChildText(news.gameObject, "NameLabel");
            news.TimeText = ChildText(news.gameObject, "TimeLabel");
            news.DescriptionText = ChildText(news.gameObject, "DescriptionLabel");
            news.Icon = Child(news.gameObject, "NewsIcon", typeof(MeshRenderer), typeof(tk2dSprite)).GetComponent<tk2dSprite>();

            // The Facebook connect popup's title and buttons: connect, play on (once connected, with the bonus) and close. The
            // popup waits until no dark background shows: as in the scene, they start hidden, and so does the popup.
            GameObject darkBackgrounds = GameObject.Find("DarkBackgrounds");
            foreach (string background in new[] { "mapBackground", "popupBackground", "blackBackground" })
            {
                Child(darkBackgrounds, background, typeof(MeshRenderer), typeof(tk2dSprite), typeof(GUIFader)).SetActive(false);
            }
            GameObject connectPopup = GameObject.Find("FacebookConnectPopup");
            FacebookConnect connect = connectPopup.GetComponent<FacebookConnect>();
            Child(connectPopup, "TitleText", typeof(exSpriteFont));
            connect.FacebookButton = Button(connectPopup, "FacebookButton", typeof(DynamicButton), connectPopup, "ConnectClicked").GetComponent<DynamicButton>();
            connect.PlayButton = Button(connectPopup, "PlayButton", typeof(DynamicButton), connectPopup, "CloseClicked").GetComponent<DynamicButton>();
            connect.CloseButton = Button(connectPopup, "CloseButton", typeof(UIButton), connectPopup, "CloseClicked").GetComponent<UIButton>();
            connectPopup.SetActive(false);
        }

        /// <summary>
        /// A button (UIButton or a kind of it) that sends the function to the target when released; a DynamicButton
        /// holds the label that the game sets.
        /// </summary>
        private static GameObject Button(GameObject parent, string name, System.Type type, GameObject target, string function)
        {
            GameObject go = Child(parent, name, typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), type);
            UIButton button = (UIButton)go.GetComponent(type);
            if (button is DynamicButton)
            {
                Child(go, "Text", typeof(exSpriteFont));
            }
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
