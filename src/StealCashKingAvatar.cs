using Easing;
using UnityEngine;

/// <summary>
/// The Cash King's avatar during a steal: shown over the island, moved up to the top bar, pinned
/// to the top menu while the steal runs (so it leaves with the menu), and put back where it
/// started by ResetState.
/// </summary>
[RequireComponent(typeof(MoveTween))]
public class StealCashKingAvatar : JellySingleton<StealCashKingAvatar, StealCashKingAvatar>
{
    #region Fields

    /// <summary>
    /// Where the avatar sits in the top bar (world position).
    /// </summary>
    public Transform TopBarPosition;
    public float MoveTime = 0.5f;
    public EaseType MoveEase = EaseType.EaseOutBack;

    private MoveTween _moveTween;
    private Transform _initialParent;
    private Vector3 _initialLocalPosition;

    #endregion

    #region Public Methods

    public override void Init()
    {
        _moveTween = GetComponent<MoveTween>();
        _initialParent = transform.parent;
        _initialLocalPosition = transform.localPosition;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the avatar and takes it to the top bar, sliding when animate is set, else at once.
    /// </summary>
    public void MoveToTopBar(bool animate)
    {
        gameObject.SetActive(true);
        _moveTween.Stop();

        if (animate)
        {
            _moveTween.Play(TopBarPosition.position, MoveTime, MoveEase, 0f, false);
        }
        else
        {
            transform.position = TopBarPosition.position;
        }
    }

    /// <summary>
    /// Makes the avatar a child of the top menu, keeping where it is, so it moves with the menu.
    /// </summary>
    public void PinToTopMenu()
    {
        TopMenu topMenu = JellySingletonHolder<TopMenu, TopMenu>.Instance;
        if (topMenu != null)
        {
            transform.parent = topMenu.transform;
        }
    }

    /// <summary>
    /// Stops any move, puts the avatar back under its first parent at its first position and
    /// hides it.
    /// </summary>
    public void ResetState()
    {
        _moveTween.Stop();
        transform.parent = _initialParent;
        transform.localPosition = _initialLocalPosition;
        gameObject.SetActive(false);
    }

    #endregion
}
