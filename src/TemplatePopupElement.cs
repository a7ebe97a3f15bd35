using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A basic basic Unity's Text or SpriteRenderer wrapper
/// that provides an easy way to modify its internals and
/// also allow us to use a central touch registering system instead 
/// of register multiple times.
/// 
/// Access components by using its ElementName.
///
/// Your button needs a Physics 2D Raycaster to work.
/// </summary>
public class TemplatePopupElement : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    private string _elementName;
    
    private Text _text;
    private SpriteRenderer _spriteRend;    
    /// <summary>
    /// Click callbacks are consumed once: a click runs and empties the queue, so later clicks do
    /// nothing until more are added.
    /// </summary>
    private Queue<Action> _onClickCallbackQueue = new Queue<Action>();
    
    private bool _isCached;

    public string ElementName {
        get
        {
            // An empty serialized name falls back to the GameObject name.
            return string.IsNullOrEmpty(_elementName) ? name : _elementName;
        }
    }

    public void OnPointerClick(PointerEventData e) {
        // Dequeuing before invoking means a callback that adds a new one runs it in this same
        // click.
        while (_onClickCallbackQueue.Count > 0) {
            var action = _onClickCallbackQueue.Dequeue();
            action();
        }
    }

    /// <summary>
    /// Components are looked up once; an element with neither a Text nor a SpriteRenderer fails on
    /// the matching setter.
    /// </summary>
    private void CacheComponentsIfNeeded() {
        if (_isCached)
            return;

        _spriteRend = GetComponent<SpriteRenderer>();
        _text = GetComponent<Text>();

        _isCached = true;
    }

    public void SetSprite(Sprite sprite) {
        CacheComponentsIfNeeded();

        _spriteRend.sprite = sprite;
    }

    public void SetColor(Color color) {
        CacheComponentsIfNeeded();

        _spriteRend.color = color;
    }

    public void SetText(string text) {
        CacheComponentsIfNeeded();

        _text.text = text;
    }

    public void AddOnClick(Action onClick) {
        CacheComponentsIfNeeded();
        _onClickCallbackQueue.Enqueue(onClick);
    }

    public void SetVisible(bool value) {
        CacheComponentsIfNeeded();

        gameObject.SetActive(value);
    }
}
