using PirateKings.Game.Wheel.AutoSpin;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The main scene's effect and decoration scripts that no script of the game makes or finds, where the scene
    /// holds them: the wheel's lights, handle glow, wagon fade and special-win burst; the spin bar's bubbles; the
    /// water and the full-screen quad at the main camera; the map's title, the pirate its pool copies (with his
    /// floating texts) and the pirate shop's slot icon; and the empty markers. What they draw is the engine
    /// stand-in's plain holders.
    /// </summary>
    public static partial class Levels
    {
        #region Level 1

        private static void BuildEffects()
        {
            GameObject wheel = GameObject.Find("Wheel");
            Child(wheel, "Lights", typeof(MeshRenderer), typeof(Lights)).GetComponent<Lights>().AutoStart = true;
            // The handle's glow stays switched off until its visibility is set (its pulse needs that first).
            Child(wheel, "HandleGlow", typeof(MeshRenderer), typeof(ValueToTween), typeof(HandleGlow)).GetComponent<HandleGlow>().enabled = false;
            Child(wheel, "WagonEffect", typeof(WagonEffectContainer));
            Child(wheel, "SpecialWinEffect", typeof(SpecialWinEffect));
            GameObject spinBar = GameObject.Find("SpinBar");
            Child(spinBar, "ExtraSpinsBubbles", typeof(ParticleSystem), typeof(ExtraSpinsBubbleParticle));
            Child(spinBar, "BubblesCollider", typeof(BoxCollider), typeof(SpinBarBubblesCollider));
            Child(spinBar, "Sprite", typeof(MeshRenderer));

            GameObject mainCamera = GameObject.Find("MainCamera");
            Child(mainCamera, "FrontWater", typeof(MeshRenderer), typeof(FrontWaterBinding));
            Child(mainCamera, "FullScreenQuad", typeof(MeshRenderer), typeof(FillScreen));
            Root("IntroCamera", typeof(Camera), typeof(IntroCamera));

            // The map's pirate, which the pool copies: its animated sprite and the floating texts of its cash and of
            // its sleep, each system with the text it copies (which stands switched on, in a holder switched off, so
            // that its copies wake and hide themselves).
            GameObject pirate = Prefab(GameObject.Find("MapPiratePool"), "MapPiratePrefab", typeof(MapPirate));
            Child(pirate, "AnimatedSprite", typeof(MeshRenderer), typeof(tk2dSprite), typeof(tk2dSpriteAnimator));
            foreach (string texts in new[] { "CashTextParticles", "SleepTextParticles" })
            {
                GameObject system = Child(pirate, texts);
                Child(Prefab(system, "Prefabs"), "TextParticlePrefab", typeof(exSpriteFont), typeof(TextParticle));
                system.AddComponent<TextParticleSystem>().PlayOnStart = false;
            }

            Singletons(typeof(FBJS));
            Root("EditorInvis", typeof(EditorInvis));
            Root("Push", typeof(Push));
        }

        #endregion
    }
}
