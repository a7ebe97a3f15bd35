/*
 * Holds references to the steal avatars and the attack avatar; Init does nothing.
 */
using UnityEngine;


public class IslandAvatars : JellySingleton<IslandAvatars, IslandAvatars>
{
    public PlayerAvatar[] StealAvatars;
    public PlayerAvatar AttackAvatar;

    public override void Init()
    {
    }
}
