/*
 * Switches a pirate icon between its on and off sprite names. The IsEnabled setter calls
 * Initialize itself, so the value can be set before Awake has cached the sprite.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class PirateSlot : MonoBehaviour
{
    private const string SPRITE_ENABLED_SPRITE = "PirateIcon";
    private const string SPRITE_DISABLED_SPRITE = "PirateIcon_Off";


    private tk2dSprite _sprite;
    private bool _isInit;
    private bool _isEnabled;

    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }

        set
        {
            Initialize();

            _isEnabled = value;
            _sprite.SetSprite(value ? SPRITE_ENABLED_SPRITE : SPRITE_DISABLED_SPRITE);
        }
    }

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (_isInit)
            return;

        _isInit = true;
        _sprite = GetComponent<tk2dSprite>();
    }

}
