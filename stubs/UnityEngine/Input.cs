// Stand-in for the Unity engine: Input, the pointer (mouse button 0) and keys as the start presses them.
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// The pointer and keys of the current frame. The start presses them through UnityStandIn.Engine (Tap, Hold,
    /// PressKey); the pointer is mouse button 0.
    /// </summary>
    public sealed class Input
    {
        public static Vector3 mousePosition
        {
            get { return InputState._mousePosition; }
        }

        /// <summary>True in the frame the button went down.</summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && InputState._buttonDown;
        }

        /// <summary>True in the frame the button went up.</summary>
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && InputState._buttonUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return InputState._keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return InputState._keysUp.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return InputState._keysHeld.Contains(key);
        }
    }
}
