using UnityEngine;

/// <summary>
/// The pirate figure of the completed-islands screen; a scene object that the screen holds and
/// that has no behaviour of its own.
/// </summary>
public class PirateAvatar : MonoBehaviour
{
}
