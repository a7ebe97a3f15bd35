/*
 * Declares a scrollable view that raises scroll, enable and disable events and binds one
 * scrollbar.
 */
using UnityEngine;
using System;

public interface IScrollable
{
    event Action<float> OnScroll;
    
    event Action OnEnabled;
    
    event Action OnDisabled;
    
    void RegisterScrollbar(Scrollbar scrollbar);
    
    void UnregisterScrollbar();
    
    void UpdateScrollRatio(float value);
}
