using System;
using UnityEngine;

/// <summary>
/// A horizontal GUI slider (the volume sliders): its value runs from 0 with the handle at MinX to
/// 1 with the handle at MaxX (local x). While it is held the handle follows the pointer and each
/// change is reported through OnSliderPercentChange; letting go raises OnSliderRelease.
/// </summary>
public class Slider : MonoBehaviour, ITouchable
{
    #region Events, Properties + Fields

    public event Action<float> OnSliderPercentChange;
    public event Action OnSliderRelease;

    public Transform Handle;
    public float MinX = -1f;
    public float MaxX = 1f;

    private float _value;
    private bool _isDragging;

    /// <summary>
    /// The slider's value, 0..1.
    /// </summary>
    public float value
    {
        get { return _value; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the value (clamped to 0..1). updateHandle moves the handle there; notify raises
    /// OnSliderPercentChange when the value changed.
    /// </summary>
    public void UpdatePercentage(float percentage, bool updateHandle = true, bool notify = true)
    {
        percentage = Mathf.Clamp01(percentage);
        bool changed = percentage != _value;
        _value = percentage;

        if (updateHandle && Handle != null)
        {
            Vector3 position = Handle.localPosition;
            position.x = Mathf.Lerp(MinX, MaxX, _value);
            Handle.localPosition = position;
        }

        if (notify && changed && OnSliderPercentChange != null)
        {
            OnSliderPercentChange(_value);
        }
    }

    #endregion

    #region ITouchable

    public void OnTouch()
    {
        _isDragging = true;
        FollowPointer();
    }

    public void OnRelease()
    {
        EndDrag();
    }

    #endregion

    #region Unity Methods

    private void Update()
    {
        if (!_isDragging)
        {
            return;
        }

        FollowPointer();

        // A release away from the slider still ends the drag.
        if (Input.GetMouseButtonUp(0))
        {
            EndDrag();
        }
    }

    #endregion

    #region Private Methods

    private void FollowPointer()
    {
        Camera guiCamera = tk2dCamera.Instance != null ? tk2dCamera.Instance.GetComponent<Camera>() : Camera.main;
        if (guiCamera == null)
        {
            return;
        }

        Vector3 local = transform.InverseTransformPoint(guiCamera.ScreenToWorldPoint(Input.mousePosition));
        UpdatePercentage(Mathf.InverseLerp(MinX, MaxX, local.x));
    }

    private void EndDrag()
    {
        if (!_isDragging)
        {
            return;
        }

        _isDragging = false;
        if (OnSliderRelease != null)
        {
            OnSliderRelease();
        }
    }

    #endregion
}
