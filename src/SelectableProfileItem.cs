/*
 * Base grid item: it caches the renderer's mesh filter for icon UVs and forwards a press to
 * AvatarFlagSelector.SelectItem, which previews the choice.
 */
using UnityEngine;

public class SelectableProfileItem : MonoBehaviour
{
    public byte Index;

    public Renderer Renderer;

    protected MeshFilter _meshFilter;

    private void Awake()
    {
        _meshFilter = Renderer.GetComponent<MeshFilter>();
    }

    public virtual void SetIcon()
    {

    }

    private void SelectItem()
    {
        AvatarFlagSelector.Instance.SelectItem(this);
    }
}
