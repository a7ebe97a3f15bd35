using System.Collections;
using UnityEngine;

/// <summary>
/// The map shown while the ship sails to the next island: it unfolds, shows the new island's
/// loading, lowers, and folds away (Close destroys the popup).
/// </summary>
public class NextIslandMapPopup : MonoBehaviour
{
    #region Fields

    public IslandMap NextIslandMap;

    #endregion

    #region Public Methods

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        NextIslandMap.DontShowPirateBar = true;
        yield return StartCoroutine(NextIslandMap.Show());
        StartCoroutine(PlayShip());
    }

    public void Lower()
    {
        NextIslandMap.LowerMap();
    }

    public void Close()
    {
        NextIslandMap.OnClose += OnMapClosed;
        NextIslandMap.Close();
    }

    #endregion

    #region Private Methods

    private IEnumerator PlayShip()
    {
        yield return new WaitForSeconds(NextIslandMap.ShipAnimationDelay);
        if (NextIslandMap.Ship != null)
        {
            NextIslandMap.Ship.Play();
        }
    }

    private void OnMapClosed()
    {
        NextIslandMap.OnClose -= OnMapClosed;
        Destroy(gameObject);
    }

    #endregion
}
