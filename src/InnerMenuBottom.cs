/*
 * Positions this object once at Start, setting y to -(screen extents height - YOffset); for
 * example, 768 and 100 give -668. The component then removes itself.
 */
using UnityEngine;

public class InnerMenuBottom : MonoBehaviour {
    public float YOffset = 100.0f;
    
    private void Start()
    {
        Vector3 vPos = transform.localPosition;
        vPos.y = -(tk2dCamera.Instance.ScreenExtents.height - YOffset);
        transform.localPosition = vPos;
        Destroy(this);
    }
}
