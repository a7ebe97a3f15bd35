// Stand-in for the tk2d SDK: a sprite collection (an atlas and its sprite list); there is no art, so it holds nothing.
using UnityEngine;

/// <summary>
/// A tk2d sprite collection, loaded from asset bundles by the game. Sprites only name it.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
}
