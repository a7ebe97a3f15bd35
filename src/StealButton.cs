using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One of the numbered buttons over the steal islands. A tap raises OnButtonPressed with the
/// island's index (its place among GUIManager.StealButtons); Bump pops it in, Shrink pops it out,
/// Reset restores it for the next steal.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class StealButton : MonoBehaviour, ITouchable
{
    #region Fields

    public float BumpScale = 1.2f;
    public float AnimationTime = 0.2f;

    /// <summary>
    /// Raised on a tap with the index of the island the button stands over.
    /// </summary>
    public event Action<byte> OnButtonPressed;

    private Vector3 _originalScale;
    private bool _hasOriginalScale;
    private bool _isPressed;
    private Coroutine _scaleCoroutine;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        StoreOriginalScale();
    }

    #endregion

    #region Public Methods

    public void OnTouch()
    {
        _isPressed = true;
    }

    public void OnRelease()
    {
        if (!_isPressed)
        {
            return;
        }
        _isPressed = false;

        // A pressed button takes no more taps until Reset.
        GetComponent<Collider>().enabled = false;

        if (OnButtonPressed != null)
        {
            OnButtonPressed(GetIndex());
        }
    }

    /// <summary>
    /// Pops the button in: from nothing over its size to its size.
    /// </summary>
    public void Bump()
    {
        StoreOriginalScale();
        transform.localScale = Vector3.zero;
        ScaleTo(_originalScale * BumpScale, _originalScale);
    }

    /// <summary>
    /// Pops the button out to nothing.
    /// </summary>
    public void Shrink()
    {
        StoreOriginalScale();
        GetComponent<Collider>().enabled = false;
        ScaleTo(transform.localScale, Vector3.zero);
    }

    public void Reset()
    {
        StoreOriginalScale();
        if (_scaleCoroutine != null)
        {
            StopCoroutine(_scaleCoroutine);
            _scaleCoroutine = null;
        }
        _isPressed = false;
        transform.localScale = _originalScale;
        GetComponent<Collider>().enabled = true;
    }

    #endregion

    #region Private Methods

    private byte GetIndex()
    {
        StealButton[] buttons = GUIManager.Instance.StealButtons;
        int index = Array.IndexOf(buttons, this);
        return (byte)Mathf.Max(index, 0);
    }

    private void StoreOriginalScale()
    {
        if (!_hasOriginalScale)
        {
            _originalScale = transform.localScale;
            _hasOriginalScale = true;
        }
    }

    private void ScaleTo(Vector3 peak, Vector3 end)
    {
        if (_scaleCoroutine != null)
        {
            StopCoroutine(_scaleCoroutine);
        }
        if (!gameObject.activeInHierarchy)
        {
            transform.localScale = end;
            return;
        }
        _scaleCoroutine = StartCoroutine(Scale(peak, end));
    }

    private IEnumerator Scale(Vector3 peak, Vector3 end)
    {
        Vector3 start = transform.localScale;
        float half = AnimationTime * 0.5f;
        float elapsed = 0;
        while (elapsed < half)
        {
            elapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, peak, elapsed / half);
            yield return null;
        }
        elapsed = 0;
        while (elapsed < half)
        {
            elapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(peak, end, elapsed / half);
            yield return null;
        }
        transform.localScale = end;
        _scaleCoroutine = null;
    }

    #endregion
}
