using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1's profile, settings and small screens: the side menu's settings and profile buttons and the inner
    /// menu that holds both, the settings' controls (volume sliders, support, help, credits, fan page, Google Play,
    /// the promo code), the avatar and flag editor, the name popup of a new player, the close, big close and Facebook
    /// buttons and the rating screen of the message popup, and the exit popup of the back button.
    /// </summary>
    public static partial class Levels
    {
        #region Level 1: profile and settings

        static partial void WireProfile()
        {
            GameObject gui = GameObject.Find("GUIManager");
            GameObject settings = GameObject.Find("SettingsMenu");
            GameObject profile = GameObject.Find("Profile");
            GameObject selector = GameObject.Find("AvatarFlagSelector");
            WireInnerMenu(settings, profile);

            // Settings: each control sends its message to the settings menu (the fan page to the GUI manager).
            Buttons(settings, settings, "SupportButton", "OpenSupport", "HelpButton", "OpenHelp", "CreditsButton", "OpenCredits",
                "GooglePlayService", "GooglePlayClicked", "SubmitPromoCode", "SubmitPromiCode");
            Button(settings, "FanPageButton", gui, "VisitFanPage");
            Child(settings, "PromoText", typeof(exSpriteFont));
            Child(settings, "PromoCode", typeof(BoxCollider), typeof(PromoCode));
            UnityEngine.UI.Toggle notifications = Child(Child(settings, "NotificationsContainer"), "NotificationsToggle",
                typeof(RectTransform), typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>();
            notifications.isOn = SaveManager.AreClientSideNotificationsEnabled;
            notifications.onValueChanged.AddListener(isOn => ClientSideNotifications.Instance.IsEnabled = isOn);
            notifications.onValueChanged.AddListener(isOn => CKMClient.Instance.SetPushNotifications(isOn));
            GUIManager guiManager = gui.GetComponent<GUIManager>();
            guiManager.AudioVolumeSlider = VolumeSlider(settings, "AudioVolumeSlider");
            guiManager.MusicVolumeSlider = VolumeSlider(settings, "MusicVolumeSlider");
            GameObject sound = Child(settings, "SoundController", typeof(SoundController));
            Child(sound, "SFXMuted", typeof(MeshRenderer), typeof(tk2dSprite)).SetActive(false);
            Child(sound, "MusicMuted", typeof(MeshRenderer), typeof(tk2dSprite)).SetActive(false);
            GameObject credits = Part(gui, "CreditsPopup", typeof(CreditsPopup));
            Buttons(credits, credits, "Link", "OpenWebsite", "CloseButton", "Close");
            credits.SetActive(false);

            // The profile's scroll opens the avatar editor; the editor's tabs, its items and its save and cancel.
            Buttons(profile, profile, "Scroll", "OpenAvatarEditor", "CancelButton", "CancelEditor");
            Button(profile, "SaveButton", selector, "SaveSelections");
            Buttons(selector, selector, "AvatarButton", "ViewAvatars", "FlagButton", "ViewFlags", "RightArrow", "FlipPageRight",
                "LeftArrow", "FlipPageLeft");
            AvatarFlagSelector avatarFlagSelector = selector.GetComponent<AvatarFlagSelector>();
            GameObject prefabs = Child(selector, "Prefabs");
            avatarFlagSelector.AvatarPrefab = SelectablePrefab(prefabs, "AvatarPrefab", typeof(SelectableAvatar));
            avatarFlagSelector.FlagPrefab = SelectablePrefab(prefabs, "FlagPrefab", typeof(SelectableFlag));
            prefabs.SetActive(false);

            // A new player's name popup: its colours, the name field that opens the keyboard; save, skip and the avatar arrows.
            GameObject namePopup = GameObject.Find("EnterPirateNamePopup");
            Avatar(namePopup, "Avatar");
            Child(namePopup, "PlayerNameTxt", typeof(exSpriteFont));
            EnterPirateNamePopup enterName = namePopup.GetComponent<EnterPirateNamePopup>();
            enterName.RandomNameColor = Color.grey;
            enterName.PirateNameColor = Color.white;
            Child(namePopup, "EnterPirateName", typeof(BoxCollider), typeof(EnterPirateName));
            Buttons(namePopup, namePopup, "SaveBtn", "SaveButtonClicked", "SkipBtn", "SkipButtonClicked",
                "NextAvatarBtn", "ShowNextAvatar", "PrevAvatarBtn", "ShowPrevAvatar");
            namePopup.SetActive(false);

            // The message popup fades as a whole, so that its texts go with it when it closes (the store's and the
            // social wiring make its text, colours and buttons).
            GameObject message = GameObject.Find("MessagePopup");
            message.GetComponent<MessagePopup>().FadingObject = message.AddComponent<GUIFader>();

            // The message popup's own close button, its big close button (the session-expired popup turns it into
            // TRY AGAIN) and its Facebook button (the connect popup's).
            Button(message, "CloseButton", message, "CloseClicked");
            PopupButton(message, "CloseBigButton", "CloseClicked");
            PopupButton(message, "FacebookButton", "ConfirmAction");

            // The message popup's rating screen: five stars, then support or the store.
            GameObject rating = Child(message, "RatingPopup", typeof(RatingPopup));
            RatingPopup ratingPopup = rating.GetComponent<RatingPopup>();
            GameObject ratingScreen = Child(rating, "RatingScreen");
            for (int i = 1; i <= 5; i++)
            {
                int stars = i;
                Child(ratingScreen, "Star" + stars, typeof(RectTransform), typeof(UnityEngine.UI.Button))
                    .GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => ratingPopup.Rated(stars));
            }
            Button(Child(rating, "BadRatingScreen"), "RatingSupportButton", rating, "Support");
            Button(Child(rating, "GoodRatingScreen"), "RatingStoreButton", rating, "AppStore");
            Child(rating, "StarRatingText", typeof(exSpriteFont));
            Child(rating, "RateUsText", typeof(exSpriteFont));
            Child(rating, "TitleText", typeof(exSpriteFont));
            rating.SetActive(false);

            // The exit popup that the back button opens: its own buttons, read by its own input.
            GameObject exit = GameObject.Find("ExitPopup");
            Label(Button(exit, "ExitButton", exit, "ExitClicked"), "EXIT");
            Label(Button(exit, "PlayButton", exit, "PlayClicked"), "PLAY");
            Button(exit, "CloseButton", exit, "PlayClicked");

            // The action popup is shown by its own Show; until then it is hidden and the back button passes it by.
            GameObject.Find("ActionPopup").SetActive(false);
        }

        /// <summary>
        /// The side menu's inner menu holds the settings and the profile, each shown by its side menu button once
        /// the side menu is open; closing the inner menu hides all three.
        /// </summary>
        private static void WireInnerMenu(GameObject settings, GameObject profile)
        {
            GameObject sideMenuObject = GameObject.Find("SideMenu");
            GameObject innerMenu = GameObject.Find("InnerMenu");
            SideMenu sideMenu = sideMenuObject.GetComponent<SideMenu>();
            sideMenu.Settings = innerMenu.GetComponent<InnerMenu>().Settings = settings;
            sideMenu.Profile = profile;
            SideMenuButton(sideMenuObject, "SettingsButton", "ButtonClickSettings");
            SideMenuButton(sideMenuObject, "ProfileButton", "ButtonClickEditProfile");
            innerMenu.AddComponent<BoxCollider>();
            settings.transform.SetParent(innerMenu.transform, false);
            profile.transform.SetParent(innerMenu.transform, false);
        }

        /// <summary>A button of the side menu, which sends its message to the side menu.</summary>
        private static void SideMenuButton(GameObject sideMenu, string name, string function)
        {
            GameObject go = Child(sideMenu, name, typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), typeof(ValueToTween), typeof(SideMenuButton));
            SideMenuButton button = go.GetComponent<SideMenuButton>();
            button.Receiver = sideMenu;
            button.Function = function;
        }

        /// <summary>Buttons of the parent that send their functions to the target: pairs of name and function.</summary>
        private static void Buttons(GameObject parent, GameObject target, params string[] namesAndFunctions)
        {
            for (int i = 0; i + 1 < namesAndFunctions.Length; i += 2)
            {
                Button(parent, namesAndFunctions[i], target, namesAndFunctions[i + 1]);
            }
        }

        /// <summary>A tappable button (the child of that name, made when missing) that sends the function to the target.</summary>
        private static GameObject Button(GameObject parent, string name, GameObject target, string function)
        {
            Transform existing = parent.transform.Find(name);
            GameObject go = existing != null ? existing.gameObject : Child(parent, name, typeof(MeshRenderer), typeof(tk2dSprite));
            if (go.GetComponent<Collider>() == null)
            {
                go.AddComponent<BoxCollider>();
            }
            UIButton button = go.AddComponent<UIButton>();
            button.Target = target;
            button.Function = function;
            return go;
        }

        /// <summary>A button of the message popup, with its label, that sends the function to the popup.</summary>
        private static void PopupButton(GameObject popup, string name, string function)
        {
            Transform existing = popup.transform.Find(name);
            GameObject go = existing != null ? existing.gameObject
                : Child(popup, name, typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite), typeof(DynamicButton));
            if (existing == null)
            {
                Child(go, "Text", typeof(exSpriteFont));
            }
            DynamicButton button = go.GetComponent<DynamicButton>();
            if (string.IsNullOrEmpty(button.Function))
            {
                button.Target = popup;
                button.Function = function;
            }
        }

        /// <summary>A text shown on the object.</summary>
        private static void Label(GameObject go, string text)
        {
            exSpriteFont font = go.AddComponent<exSpriteFont>();
            font.text = text;
        }

        /// <summary>A volume slider of the settings, with its handle.</summary>
        private static Slider VolumeSlider(GameObject settings, string name)
        {
            GameObject go = Child(settings, name, typeof(BoxCollider), typeof(Slider));
            Child(go, "Handle", typeof(MeshRenderer), typeof(tk2dSprite));
            return go.GetComponent<Slider>();
        }

        /// <summary>
        /// An avatar or flag of the editor's grid, selected by a tap (its button sends SelectItem to it). It is
        /// active, under a hidden parent, so that its copies are active as the selector makes them.
        /// </summary>
        private static GameObject SelectablePrefab(GameObject parent, string name, Type itemType)
        {
            GameObject go = Child(parent, name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(UIButton), itemType);
            go.GetComponent<UIButton>().Target = go;
            go.GetComponent<UIButton>().Function = "SelectItem";
            go.GetComponent<SelectableProfileItem>().Renderer = go.GetComponent<MeshRenderer>();
            return go;
        }

        #endregion
    }
}
