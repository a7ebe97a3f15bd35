/*
 * Flag grid item whose Index is used directly as its atlas slot.
 */
using UnityEngine;

public class SelectableFlag : SelectableProfileItem
{
    public override void SetIcon()
    {
        Rect iconRect = AtlasManager.Instance.GetFlagRect(Index);
        AtlasManager.Instance.SetUV(gameObject, iconRect, _meshFilter.mesh);
    }
}
