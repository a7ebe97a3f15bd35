/*
 * Shows a banner with a player's avatar and name, sizing its middle sprite to the name's width and
 * placing the right border and avatar at its edges. Show and Hide scale the banner with
 * ScaleTween. The hide lock lets a Hide issued while Show waits a frame cancel that Show.
 */
using System.Collections;
using UnityEngine;
using System;
/// <summary>
/// This class represents an island name Banner, containing a name and an avatar
/// It is based on a tk2d Sliced Sprite and is also responsible for handling both the show/hide or resize tweens
/// </summary>
[RequireComponent(typeof(ScaleTween))]
public class IslandNameView : JellySingleton<IslandNameView, IslandNameView>
{

    public float ScaleTime = 0.2f;
    public float BgSizeBuffer = 15;
    public float PositionOffset = 25;
    public float AvatarPositionOffset = -35;

    public tk2dSprite Middle;
    public tk2dSprite RightBorder;
    //The scaleTween has separate settings for the show and hide tweens
    public float ShowTweenTime = 0.2f;
    public Easing.EaseType ShowTweenEase;
    public float HideTweenTime = 0.2f;
    public Easing.EaseType HideTweenEase;

    public PlayerAvatar Avatar;
    ScaleTween _scaleTween;

    public bool IsOpen { get; private set; }
    public exSpriteFont Name;

    bool _lockHide = false;

    public override void Init()
    {

        // Before the game manager is ready, the tween is not cached and the banner stays active.
        if (!GameManager.Instance.IsInit)
            return;

            _scaleTween = GetComponent<ScaleTween>();
            gameObject.SetActive(false);
    }

    public void ClearHideLock()
    {
        _lockHide = false;
    }

    public IEnumerator Show(SimplePlayer toShow)
    {
        if (String.IsNullOrEmpty(toShow.Name))
            yield break;
        
        //hide if tutorial is launched
        if (!TutorialManager.Instance.ShowNameOverIsland)
            yield break;
        
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            // Waits a frame after activation; a Hide(true) during that wait sets _lockHide and
            // cancels the show below.
            yield return new WaitForEndOfFrame();
        }

        //hide if player canceled the request
        if (_lockHide)
        {
            gameObject.SetActive(false);
            yield break;
        }

        IsOpen = true;
        transform.localScale = Vector3.zero;
        UpdateVisual(toShow);
        CentralizeOnScreen();
        // Clears any pending hide callback so a hide tween still finishing cannot deactivate the
        // banner just shown.
        _scaleTween.OnTweenComplete = null;
        _scaleTween.Play(Vector3.one, ShowTweenTime, ShowTweenEase);
    }

    void CentralizeOnScreen()
    {
        transform.SetPositionX(PositionOffset);
    }

    public void UpdateVisual(SimplePlayer toShow)
    {
        if (!gameObject.activeSelf)
            return;

        Avatar.SetProfile(toShow, false, true, true);
        Name.text = toShow.Name;
        Name.Commit();

        //update bg size
        var _vector = Middle.scale;
        float oldSize = Middle.GetBounds().size.x;
        // Sprite scale per unit of width; for example, scale 2 over a width of 40 gives 0.05, and
        // a name 200 wide then needs 0.05 * 200 + 15 = 25.
        float ratio = _vector.x / oldSize;

        var _boundingRect = Name.boundingRect;
        float newSize = (ratio * _boundingRect.width) + BgSizeBuffer;

        _vector.x = newSize;
        Middle.scale = _vector;

        var bounds = Middle.GetBounds();
        // The right border sits at the middle's half-width plus its own half-width, and the avatar
        // is placed AvatarPositionOffset from the middle's left edge.
        float deltaSize = bounds.extents.x + RightBorder.GetBounds().extents.x;

        RightBorder.transform.SetPositionX(deltaSize);

        Avatar.transform.SetPositionX(-bounds.extents.x + AvatarPositionOffset);
    }

    public void Hide(bool lockHide = false)
    {
        // Stored even when inactive, so a Show still waiting for its frame sees it.
        _lockHide = lockHide;

        if (!gameObject.activeSelf)
            return;

        IsOpen = false;
        
        // Deactivation waits until the shrink tween ends.
        _scaleTween.OnTweenComplete = OnScaleComplete;
        _scaleTween.Play(Vector3.zero, HideTweenTime, HideTweenEase);
    }

    void OnScaleComplete()
    {
        gameObject.SetActive(false);
    }
}
