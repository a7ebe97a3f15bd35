/*
 * Holds position and rotation offsets set in the inspector; the class itself has no behaviour.
 */
using UnityEngine;

public class MapLine : MonoBehaviour
{
    public Vector3 PositionOffset;
    public Vector3 RotationOffset;
}
