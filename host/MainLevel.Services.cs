using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the background services need of the main scene: the tutorial's first-island message, and the intro that IslandManager plays for a new player: its sequence, whose timeline
    /// sets the intro's ship, parrot and island item going, and its camera, clouds, island and cannon ball.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>Length of the intro sequence in seconds (it loops while the first-time message is up).</summary>
        private const float IntroSeconds = 6f;

        #endregion

        #region Level 1

        static partial void WireServices()
        {
            GameObject.Find("IslandManager").GetComponent<IslandManager>().IntroPrefab = IntroPrefab();

            // The first-island message is hidden until the tutorial raises the player's island.
            GameObject tutorialAssets = GameObject.Find("TutorialAssets");
            GameObject firstIslandMessage = Child(tutorialAssets, "FirstIslandMessage", typeof(FirstIslandMessage));
            firstIslandMessage.SetActive(false);
            tutorialAssets.GetComponent<TutorialAssets>().FirstIslandMessage = firstIslandMessage.GetComponent<FirstIslandMessage>();
        }

        /// <summary>The intro as its prefab holds it, switched off: IslandManager shows a copy.</summary>
        private static Intro IntroPrefab()
        {
            GameObject intro = Root("Intro", typeof(Intro));
            intro.SetActive(false);
            USSequencer sequencer = Child(intro, "Sequencer", typeof(USSequencer)).GetComponent<USSequencer>();
            sequencer.Duration = IntroSeconds;
            intro.GetComponent<Intro>().Sequencer = sequencer;
            Child(intro, "IntroCamera", typeof(Camera), typeof(IntroCamera));
            Child(intro, "Ship", typeof(Animation), typeof(IntroShip));
            Child(intro, "Cloud", typeof(MoveTween), typeof(IntroCloud));
            Child(intro, "Parrot", typeof(Animation), typeof(IntroParrot));
            GameObject island = Child(intro, "Island", typeof(IntroIsland));
            island.GetComponent<IntroIsland>().Ground = Child(island, "Ground", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<Renderer>();
            Child(intro, "CannonBall", typeof(MeshRenderer), typeof(Animation), typeof(IntroCannonBall));
            IntroIslandItem item = Child(intro, "IslandItem", typeof(MeshRenderer), typeof(tk2dSprite), typeof(IntroIslandItem)).GetComponent<IntroIslandItem>();
            item.Sprite = item.GetComponent<tk2dSprite>();
            item.Level = 1;
            TimelineEvent(sequencer, 0f, "Ship", "Play");
            TimelineEvent(sequencer, 1f, "Parrot", "Play");
            TimelineEvent(sequencer, 1.5f, "Parrot", "EmittFeatherParticles");
            TimelineEvent(sequencer, 4f, "IslandItem", "Damage");
            return intro.GetComponent<Intro>();
        }

        private static void TimelineEvent(USSequencer sequencer, float time, string receiverPath, string message)
        {
            sequencer.Events.Add(new USSequencer.TimelineEvent { FireTime = time, ReceiverPath = receiverPath, Message = message });
        }

        #endregion
    }
}
