using PirateKings.Game.AutoSpin;
using PirateKings.GUI.Darkbackground;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Level 1's wheel: the spin button under the wheel, whose click clip calls the spin at its press point as
    /// the scene's clip event does, the wheel's mesh, auto spin's vignette and settings switch, a cheat collider on each slot (they remove themselves
    /// outside development servers), and the result animations (spins bottle, steal map,
    /// shield) with clips long enough to be seen, and the top bar's shield display that the shield animation bumps.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>The spin button's clip whose event starts the spin.</summary>
        private const string ButtonClickClip = "ButtonClick";

        /// <summary>The slots of the server stand-in's wheel, each with a cheat collider on development servers.</summary>
        private const int WheelSlotCount = 12;

        /// <summary>Length of each wheel result animation, in seconds.</summary>
        private const float WheelAnimationSeconds = 1.5f;

        #endregion

        #region Wheel

        static partial void WireWheel()
        {
            GameObject wheel = GameObject.Find("Wheel");
            Child(wheel, "WheelMesh");
            GameObject button = Child(wheel, "Button", typeof(Animation), typeof(BoxCollider), typeof(global::Button));
            button.GetComponent<Animation>().GetClip(ButtonClickClip).AddEvent(new AnimationEvent { functionName = "OnAnimationButtonPress" });
            for (int slot = 0; slot < WheelSlotCount; slot++)
            {
                Child(wheel, "Cheat" + slot, typeof(BoxCollider), typeof(CheatCollider)).GetComponent<CheatCollider>().WantedResult = slot;
            }

            // Auto spin's dark vignette: tapping it stops auto spin.
            GameObject darkBackgrounds = GameObject.Find("UguiDarkBackgrounds");
            GameObject vignette = Child(darkBackgrounds, "AutoSpinVignette", typeof(RectTransform), typeof(Animator), typeof(UnityEngine.UI.Button));
            vignette.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(darkBackgrounds.GetComponent<UguiDarkBackgrounds>().OnBackgroundClicked);
            vignette.SetActive(false);

            // The settings menu's auto spin switch.
            GameObject autoSpin = Child(GameObject.Find("SettingsMenu"), "AutoSpinContainer", typeof(AutoSpinGuiController));
            ToggleButton toggle = Child(autoSpin, "AutoSpinToggle", typeof(BoxCollider), typeof(ToggleButton)).GetComponent<ToggleButton>();
            toggle.Target = autoSpin;
            toggle.Function = "OnSwitchToggle";

            // The sound effects: none (a hidden field, so the field filling leaves it null).
            GameObject.Find("AudioManager").GetComponent<AudioManager>().SoundFX = new AudioClip[0];

            GameObject animations = GameObject.Find("WheelAnimationManager");
            WheelAnimationManager manager = animations.GetComponent<WheelAnimationManager>();
            manager.SpinAnimation = WheelAnimationObject<SpinAnimation>(animations, "SpinAnimation");
            manager.StealAnimation = WheelAnimationObject<StealAnimation>(animations, "StealAnimation");
            manager.ShieldAnimation = WheelAnimationObject<ShieldAnimation>(animations, "ShieldAnimation");

            // The top bar's shield display, which the shield animation bumps and shakes as it lands there.
            Child(GameObject.Find("TopRightMenu"), "ShieldDisplay", typeof(ScaleTween), typeof(RotateTween));
        }

        /// <summary>A result animation, hidden until the wheel shows it, with its default clip.</summary>
        private static T WheelAnimationObject<T>(GameObject parent, string name) where T : WheelAnimation
        {
            GameObject go = Child(parent, name, typeof(Animation), typeof(T));
            AnimationClip clip = new AnimationClip { name = name, length = WheelAnimationSeconds };
            go.GetComponent<Animation>().clip = clip;
            go.SetActive(false);
            return go.GetComponent<T>();
        }

        #endregion
    }
}
