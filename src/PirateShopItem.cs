/*
 * One pirate item in the shop: setting ButtonState recolors its pirate sprites, shows or hides the
 * rate texts and check mark, and toggles its collider so only Available items take presses.
 * OnPressed raises PressedPirateButton, which PirateShop subscribes to in its Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PirateShopItem : MonoBehaviour
{
    public enum ButtonStates
    {
        Available,
        Unavailable,
        Purchased
    }


    public event Action PressedPirateButton;
    public exSpriteFont RateText;
    public exSpriteFont HourText;
    public List<tk2dSprite> PirateSprites = new List<tk2dSprite>();
    public GameObject VMark;
    public Color DisabledColor;

    private bool _isInit;
    private ButtonStates _buttonState;

    public ButtonStates ButtonState
    {
        get
        {
            return _buttonState;
        }
        set
        {
            // Available is white with the rate shown and clickable; Unavailable uses DisabledColor
            // with the rate shown and is not clickable; Purchased is white, with the check mark in
            // place of the rate, and is not clickable.
            _buttonState = value;

            switch (value)
            {
                case ButtonStates.Available:
                    SetItemVisuals(Color.white, true, false);
                    // Each case calls GetComponent, so the object needs a Collider.
                    GetComponent<Collider>().enabled = true;
                    break;
                case ButtonStates.Unavailable:
                    SetItemVisuals(DisabledColor, true, false);
                    GetComponent<Collider>().enabled = false;
                    break;
                case ButtonStates.Purchased:
                    SetItemVisuals(Color.white, false, true);
                    GetComponent<Collider>().enabled = false;
                    break;
            }
        }
    }

    private void SetItemVisuals(Color color, bool showRate, bool showVmark)
    {
        SetIconColor(color);
        RateText.gameObject.SetActive(showRate);
        HourText.gameObject.SetActive(showRate);
        VMark.SetActive(showVmark);
    }

    private void Initialize()
    {
        if (_isInit)
            return;

        _isInit = true;
    }

    private void Start()
    {
        Initialize();
    }

    private void SetIconColor(Color color)
    {
        foreach (tk2dSprite sprite in PirateSprites)
            sprite.color = color;
    }

    private void OnPressed()
    {
        if (PressedPirateButton != null)
            PressedPirateButton();
    }
}
