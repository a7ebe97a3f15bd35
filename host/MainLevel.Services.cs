using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the background services need of the main scene: the settings menu's support button, which sends the
    /// trace log to support.
    /// </summary>
    public static partial class Levels
    {
        #region Level 1

        static partial void WireServices()
        {
            GameObject settings = GameObject.Find("SettingsMenu");
            GameObject support = Child(settings, "SupportButton", typeof(BoxCollider), typeof(MeshRenderer), typeof(tk2dSprite),
                typeof(ValueToTween), typeof(SideMenuButton));
            support.GetComponent<SideMenuButton>().Receiver = settings;
            support.GetComponent<SideMenuButton>().Function = "OpenSupport";
        }

        #endregion
    }
}
