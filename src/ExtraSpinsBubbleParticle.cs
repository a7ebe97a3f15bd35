/*
 * Empty component marked to run in edit mode; it holds no behavior.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExtraSpinsBubbleParticle : MonoBehaviour
{
}
