/*
 * Raises PressedRepairButton when a touch is released on it; touch-down does nothing.
 */
using UnityEngine;


public class RepairButton : MonoBehaviour, ITouchable
{
    public delegate void PressedRepairButtonHandle();
    public event PressedRepairButtonHandle PressedRepairButton;

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        PressedRepairButton();
    }

}
