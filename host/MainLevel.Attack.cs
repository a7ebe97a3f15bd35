using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1's attack and steal: the top menu's icon background that the attack menu sizes itself by, the attack
    /// menu's friends and revenge tabs and lists, the camera's clips to the attacked island and the steal islands, the
    /// cannon's ball, the numbered buttons and the avatars over the islands (each hides when its island is left), and
    /// the action popup's OK, small OK and brag buttons.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>The camera's clips to and from the attacked island and the steal islands.</summary>
        private static readonly string[] AttackCameraClips = { "WheelToAttack", "WheelToAttack (Return)", "WheelToIslandsPoint", "PointToWheel" };

        /// <summary>Length of each of those camera clips, in seconds.</summary>
        private const float AttackCameraSeconds = 1.5f;

        #endregion

        #region Attack

        static partial void WireAttack()
        {
            Child(GameObject.Find("TopMenu"), "IconBackground", typeof(MeshRenderer), typeof(tk2dSprite));
            Animation camera = GameObject.Find("CameraManager").GetComponent<Animation>();
            foreach (string clip in AttackCameraClips)
            {
                camera.GetClip(clip).length = AttackCameraSeconds;
            }

            Child(GameObject.Find("CannonAnimations"), "CannonBall", typeof(MeshRenderer)).SetActive(false);

            GameObject gui = GameObject.Find("GUIManager");
            StealButton[] stealButtons = new StealButton[StealIslandCount];
            for (int i = 0; i < stealButtons.Length; i++)
            {
                stealButtons[i] = Child(gui, "StealButton" + (i + 1), typeof(BoxCollider), typeof(StealButton)).GetComponent<StealButton>();
            }
            gui.GetComponent<GUIManager>().StealButtons = stealButtons;
            Prefab(gui, "FoundCashKing", typeof(GUIFader));
            GameObject islandAvatars = GameObject.Find("IslandAvatars");
            PlayerAvatar[] stealAvatars = new PlayerAvatar[StealIslandCount];
            for (int i = 0; i < stealAvatars.Length; i++)
            {
                stealAvatars[i] = Avatar(islandAvatars, "StealAvatar" + (i + 1)).GetComponent<PlayerAvatar>();
                stealAvatars[i].Scales = true;
            }
            islandAvatars.GetComponent<IslandAvatars>().StealAvatars = stealAvatars;
            Avatar(islandAvatars, "AttackAvatar").GetComponent<PlayerAvatar>().Scales = true;

            // The attack menu's friends and revenge tabs, each list in the holder that the top menu switches in, and
            // the list's row: its button makes its player the target.
            GameObject attackMenu = GameObject.Find("AttackMenu");
            TopButton friends = Button(attackMenu, "FriendsButton", typeof(TopButton), attackMenu, "ShowFriends").GetComponent<TopButton>();
            TopButton revenge = Button(attackMenu, "RevengeButton", typeof(TopButton), attackMenu, "ShowRevenge").GetComponent<TopButton>();
            friends.ConnectedButtons = new[] { revenge };
            revenge.ConnectedButtons = new[] { friends };
            Child(Child(attackMenu, "FriendsHolder"), "friendsContainer", typeof(ListItemContainer2));
            Child(Child(attackMenu, "RevengeHolder"), "revengeContainer", typeof(ListItemContainer2));
            GameObject attackItem = attackMenu.transform.Find("AttackItemPrefab").gameObject;
            Button(attackItem, "AttackButton", attackItem, "Attack");

            // The action popup's own texts and icon background (other popups hold objects of the same names).
            GameObject actionPopup = GameObject.Find("ActionPopup");
            Child(actionPopup, "MessageText", typeof(exSpriteFont));
            Child(actionPopup, "MessageText2", typeof(exSpriteFont));
            Child(actionPopup, "IconBackground", typeof(MeshRenderer), typeof(tk2dSprite));
            Button(actionPopup, "OKButton", actionPopup, "Hide");
            Button(actionPopup, "SmallOKButton", actionPopup, "Hide");
            Button(actionPopup, "BragButton", actionPopup, "Brag");
        }

        #endregion
    }
}
