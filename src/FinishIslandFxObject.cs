/*
 * A singleton effect that hides itself in Start; Show activates it, waits a frame and starts its
 * GUIScaler show, and Hide hands off to the scaler.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GUIScaler))]
public class FinishIslandFxObject : JellySingleton<FinishIslandFxObject, FinishIslandFxObject>
{
    private GUIScaler _guiScaler;

    private void Start()
    {
        _guiScaler = GetComponent<GUIScaler>();
        gameObject.SetActive(false);
    }

    public IEnumerator Show()
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // Show finishes without waiting for the scale animation.
        StartCoroutine(_guiScaler.Show(null));
    }

    public void Hide()
    {
        _guiScaler.Hide();
    }

    public override void Init()
    {

    }
}
