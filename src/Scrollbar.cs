using System;
using UnityEngine;

/// <summary>
/// A vertical scrollbar beside a scrollable list. The list moves the handle through
/// UpdateScrollRatio; dragging the handle (touch, then move the pointer) reports the new ratio
/// through OnScroll, which the list follows. Ratio 0 is the top of the list, 1 the bottom.
/// </summary>
public class Scrollbar : MonoBehaviour, ITouchable
{
    #region Events, Properties + Fields

    /// <summary>
    /// Raised with the ratio the player dragged the handle to.
    /// </summary>
    public event Action<float> OnScroll;

    /// <summary>
    /// The handle, moved along local y between TopY (ratio 0) and BottomY (ratio 1).
    /// </summary>
    public Transform Handle;
    public float TopY = 1f;
    public float BottomY = -1f;

    /// <summary>
    /// The list this scrollbar drives; set it, then call InitScrollbar.
    /// </summary>
    public IScrollable TargetScrollable { get; set; }

    private bool _isDragging;

    #endregion

    #region Public Methods

    /// <summary>
    /// Links the scrollbar and TargetScrollable both ways and puts the handle at the top.
    /// </summary>
    public void InitScrollbar()
    {
        UpdateScrollRatio(0f);
        if (TargetScrollable != null)
        {
            TargetScrollable.RegisterScrollbar(this);
        }
    }

    /// <summary>
    /// Moves the handle to the ratio (clamped to 0..1) without raising OnScroll.
    /// </summary>
    public void UpdateScrollRatio(float ratio)
    {
        ratio = Mathf.Clamp01(ratio);
        Vector3 position = Handle.localPosition;
        position.y = Mathf.Lerp(TopY, BottomY, ratio);
        Handle.localPosition = position;
    }

    #endregion

    #region ITouchable

    public void OnTouch()
    {
        _isDragging = true;
    }

    public void OnRelease()
    {
        _isDragging = false;
    }

    #endregion

    #region Unity Methods

    private void Update()
    {
        if (!_isDragging)
        {
            return;
        }

        // The pointer's height on the bar gives the ratio, the GUI camera maps it into the bar.
        Camera guiCamera = tk2dCamera.Instance != null ? tk2dCamera.Instance.GetComponent<Camera>() : Camera.main;
        if (guiCamera != null)
        {
            Vector3 local = transform.InverseTransformPoint(guiCamera.ScreenToWorldPoint(Input.mousePosition));
            float ratio = Mathf.InverseLerp(TopY, BottomY, local.y);
            UpdateScrollRatio(ratio);
            if (OnScroll != null)
            {
                OnScroll(ratio);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            _isDragging = false;
        }
    }

    #endregion
}
