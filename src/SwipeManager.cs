using System;
using UnityEngine;

public class SwipeManager : JellySingleton<SwipeManager, SwipeManager>
{
    public enum SwipeDirection
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// The maximum amount of time the button or finger may remain down for when swiping.
    /// </summary>
    public float SwipeMaxTime = 0.5f;

    /// <summary>
    /// Min. magnitude (in px) required for any swipe to be considered valid
    /// </summary>
    public float MinSwipeMagnitude = 100f;

    /// <summary>
    /// Sets the angle size of the cone of directions that will be validated for swipes.
    /// Values between 0 and 1.
    /// A low value is tolerant in side swipes, i.e. receives a wide angle.
    /// </summary>
    public float SwipeMinDotProduct = 0.8f;


    /// <summary>
    /// Mouse button 0 events are used, which in Unity also report single touches by default.
    /// </summary>
    private float _clickTime;
    private Vector3 _click;

    public Action<SwipeDirection> OnSwipe;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0)) 
        { 
            _clickTime = Time.time; 
            _click = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0) && (Time.time - _clickTime <= SwipeMaxTime))
        {
            Vector3 swipeDirectionVector = Input.mousePosition - _click;
            if (swipeDirectionVector.magnitude < MinSwipeMagnitude)
                return;
            
            swipeDirectionVector.Normalize();
            // Vertical is tested first; with 0.8, a swipe within about 37 degrees of up or down
            // counts, and one outside both cones on either axis raises nothing.
            float dot = Vector3.Dot(Vector3.up, swipeDirectionVector);

            if (dot >= SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Up);
                return;
            }

            if (dot <= -SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Down);
                return;
            }

            // Cos 37 degrees is about 0.8, so the up and right cones cannot overlap at this
            // default; below about 0.707 they do and vertical wins.
            dot = Vector3.Dot(Vector3.right, swipeDirectionVector);

            if (dot >= SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Right);
                return;
            }

            if (dot <= -SwipeMinDotProduct)
            {
                RaiseSwipeEvent(SwipeDirection.Left);
                return;
            }
        }
    }

    private void RaiseSwipeEvent(SwipeDirection direction)
    {
        if (OnSwipe != null)
            OnSwipe(direction);
    }

    public override void Init()
    {
    }
}
