using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The world map: it unfolds (Show), shows the completed islands, snaps to an island with the pirate
/// bar under it (whose tap opens the pirate shop of that island), folds away (Close) and can be
/// lowered off screen. The next-island trip uses it too, with its ship and loading text.
/// </summary>
public class IslandMap : MonoBehaviour, ITouchable
{
    #region Fields

    public IslandMapCloseButton CloseButton;
    public GameObject CloseButtonRibbon;
    public PirateBar PirateBar;
    public PirateShop PirateShop;
    public tk2dSpriteCollectionData MapIslandsSpriteCollectionData;
    public ParticleSystem CoinEmission;
    public Transform Content;

    /// <summary>
    /// The ship that sails to the next island, and the wait before it leaves.
    /// </summary>
    public Animation Ship;
    public float ShipAnimationDelay = 0.5f;
    public exSpriteFont LoadingText;

    public float FoldingTime = 0.5f;
    public float LowerDistance = 800f;

    /// <summary>
    /// Distance between two islands on the map.
    /// </summary>
    public float IslandSpacing = 200f;

    [HideInInspector]
    public bool DontShowPirateBar;

    public event Action OnClose;
    public event Action OnMapOpened;
    public event Action StartedCloseAnimation;

    private Vector3 _initialPosition;
    private Vector3 _contentPosition;
    private int _selectedIslandIndex;
    private bool _isClosing;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        _initialPosition = transform.localPosition;
        if (Content != null)
        {
            _contentPosition = Content.localPosition;
        }
        if (Ship != null && Ship.clip == null)
        {
            Ship.clip = new AnimationClip();
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Unfolds the map and snaps it to the last completed island.
    /// </summary>
    public IEnumerator Show()
    {
        _isClosing = false;
        gameObject.SetActive(true);
        transform.localPosition = _initialPosition;

        int completedIslands = Mathf.Max(0, IslandManager.Instance.PlayerIsland.CurrentLevel - 1);
        SnapToIsland(Mathf.Max(1, completedIslands), 0, Easing.EaseType.Linear);

        yield return new WaitForSeconds(FoldingTime);

        if (!DontShowPirateBar && completedIslands > 0)
        {
            ShowPirateBar();
        }

        if (OnMapOpened != null)
        {
            OnMapOpened();
        }
    }

    /// <summary>
    /// Folds the map away; OnClose follows when it is folded.
    /// </summary>
    public void Close()
    {
        if (_isClosing || !gameObject.activeInHierarchy)
        {
            return;
        }
        _isClosing = true;
        StartCoroutine(CloseCoroutine());
    }

    /// <summary>
    /// Moves the map down off screen.
    /// </summary>
    public void LowerMap()
    {
        transform.localPosition = _initialPosition + Vector3.down * LowerDistance;
    }

    public void Reset()
    {
        _isClosing = false;
        transform.localPosition = _initialPosition;
        HidePirateBar(true);
        SetCoinEmissionActive(false);
        if (PirateShop != null && PirateShop.IsVisible)
        {
            PirateShop.Hide();
        }
    }

    /// <summary>
    /// Brings the island of that level (1 is the first island) to the centre of the map.
    /// </summary>
    public void SnapToIsland(int islandIndex, float time, Easing.EaseType ease)
    {
        _selectedIslandIndex = Mathf.Max(1, islandIndex);
        if (Content != null)
        {
            Content.localPosition = _contentPosition + Vector3.left * IslandSpacing * (_selectedIslandIndex - 1);
        }
    }

    public void ShowPirateBar()
    {
        if (PirateBar != null)
        {
            PirateBar.gameObject.SetActive(true);
        }
    }

    public void HidePirateBar(bool instant)
    {
        if (PirateBar != null)
        {
            PirateBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the pirate shop of the island the map is snapped to.
    /// </summary>
    public void OpenPirateShop()
    {
        if (PirateShop == null || PirateShop.IsVisible)
        {
            return;
        }
        StartCoroutine(PirateShop.Show(_selectedIslandIndex));
    }

    public void SetCoinEmissionActive(bool isActive)
    {
        if (CoinEmission == null)
        {
            return;
        }
        if (isActive)
        {
            CoinEmission.Play();
        }
        else
        {
            CoinEmission.Stop();
        }
    }

    /// <summary>
    /// Shows the next island's loading, e.g. 0.5 as "Loading 50%".
    /// </summary>
    public void SetLoadingText(float progress)
    {
        if (LoadingText == null)
        {
            return;
        }
        LoadingText.text = string.Format("Loading {0}%", Mathf.RoundToInt(Mathf.Clamp01(progress) * 100));
        LoadingText.Commit();
    }

    /// <summary>
    /// A drag on the map (also passed on by its islands) starts from the selected island.
    /// </summary>
    public void OnTouch()
    {
    }

    public void OnRelease()
    {
    }

    #endregion

    #region Private Methods

    private IEnumerator CloseCoroutine()
    {
        if (StartedCloseAnimation != null)
        {
            StartedCloseAnimation();
        }

        HidePirateBar(false);
        yield return new WaitForSeconds(FoldingTime);

        _isClosing = false;
        if (OnClose != null)
        {
            OnClose();
        }
    }

    #endregion
}
