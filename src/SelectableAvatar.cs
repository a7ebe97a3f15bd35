/*
 * Avatar grid item: Index 1 maps to atlas slot 0, and index 0 gets the Facebook picture from
 * SetFacebookIcon instead of an atlas icon.
 */
using UnityEngine;

public class SelectableAvatar : SelectableProfileItem
{
    public override void SetIcon()
    {
        var atlasIndex = (byte)(Index - 1);
        Renderer.material = AvatarMaterialContainer.Instance.RegularMaterial;

        Rect iconRect = AtlasManager.Instance.GetAvatarRect(atlasIndex);
        AtlasManager.Instance.SetUV(gameObject, iconRect, _meshFilter.mesh);
    }

    public void SetFacebookIcon()
    {
        FacebookProxy.Instance.FriendsAtlas.SetMeshSpriteByKey((MeshRenderer)Renderer, FacebookProxy.Instance.GetUserID());
    }
}
