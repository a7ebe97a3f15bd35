/*
 * Controls the top-right HUD. The cash bar sits at its top position while the shield display is
 * visible and moves to CenterCashBarY while it is hidden. The shop button sprite swaps between
 * enabled and disabled states. Short bump and shake tweens on the shield display return it to its
 * rest scale and rotation. Init does nothing until GameManager is initialised, so the cached
 * positions and tweens stay unset if Init runs earlier.
 */
using UnityEngine;

public class TopRightMenu : JellySingleton<TopRightMenu,TopRightMenu>
{
    public TopBarCash CashTextBar;
    public GameObject ShieldDisplay;
    public tk2dSprite BuyBtnBG;
    public tk2dSprite BuyBtn;

    public float CenterCashBarY = 0f;

	public Vector3 BumpScale;

    public Vector3 ShakeRotation;

    private Transform _transform;
    private Vector3 _topCashTextPos;
    private Vector3 _centerCashTextPos;

    private ScaleTween _shieldDisplayScaleTween;
    private RotateTween _shieldDisplayRotateTween;
    
    private Vector3 _initialScale;
    private Vector3 _initialRotation;

    public override void Init()
    {
        if( !JellySingletonHolder<GameManager,GameManager>.Instance.IsInit )
        {
            return;
        }

        _transform = transform;
        _topCashTextPos = CashTextBar.transform.localPosition;
        // The centred position keeps the top position's x and z; only y is replaced.
        _centerCashTextPos = _topCashTextPos;
        _centerCashTextPos.y = CenterCashBarY;

        _shieldDisplayScaleTween = ShieldDisplay.GetComponent<ScaleTween>();
        // The rest scale and rotation are read from ShieldDisplay's own transform, and the
        // tweens return the shield to these values.
        _initialScale = ShieldDisplay.transform.localScale;
        _shieldDisplayRotateTween = ShieldDisplay.GetComponent<RotateTween>();
        _initialRotation = ShieldDisplay.transform.localEulerAngles;
    }

    public void SetBuyButtonActive( bool isActive )
    {
        BuyBtn.SetSprite( isActive ? "topmenu_cashShop_btn" : "topmenu_cashShop_btn-disabled" );
    }
    private void HideBuyBtn()
    {
        BuyBtn.gameObject.SetActive( false );
        BuyBtnBG.gameObject.SetActive( false );
    }

    public void ShowBuyBtn()
    {
        BuyBtn.gameObject.SetActive( true );
        BuyBtnBG.gameObject.SetActive( true );
    }

    private void HideShieldDisplay()
    {
        ShieldDisplay.SetActive( false );
        CashTextBar.transform.localPosition = _centerCashTextPos;
    }

    private void ShowShieldDisplay()
    {
        ShieldDisplay.SetActive( true );
        CashTextBar.transform.localPosition = _topCashTextPos;
    }

	/// <summary>
	/// Scales to BumpScale in 0.1 s, then OnScaleTweenComplete scales back to rest.
	/// </summary>
	public void Bump()
	{
	    _shieldDisplayScaleTween.OnTweenComplete = OnScaleTweenComplete;
		_shieldDisplayScaleTween.Play(BumpScale,0.1f,Easing.EaseType.EaseInOutCubic,0f);
	}
	
	private void OnScaleTweenComplete()
	{
	    // The handler unhooks itself so the return tween does not trigger another one.
	    _shieldDisplayScaleTween.OnTweenComplete = null;
	    _shieldDisplayScaleTween.Play(_initialScale, 0.1f, Easing.EaseType.EaseInOutCubic, 0f);
	}

	/// <summary>
	/// Rotates to ShakeRotation in 0.05 s, then OnRotateTweenComplete returns linearly over 0.3 s
	/// after unhooking itself.
	/// </summary>
	public void Shake()
	{
        _shieldDisplayRotateTween.OnTweenComplete = OnRotateTweenComplete;
        _shieldDisplayRotateTween.Play(ShakeRotation, 0.05f, Easing.EaseType.EaseInOutCubic, 0f);
	}

    private void OnRotateTweenComplete()
    {
        _shieldDisplayRotateTween.OnTweenComplete = null;
        _shieldDisplayRotateTween.Play(_initialRotation, 0.3f, Easing.EaseType.Linear, 0f);
    }

    public void UpdateVisual( bool showShieldDisplay )
    {
        if(showShieldDisplay)
        {
            ShowShieldDisplay();
        }
        else
        {
            HideShieldDisplay();
        }
        
        // The shop button is hidden on every update; only ShowBuyBtn brings it back.
        HideBuyBtn();
    }
}
