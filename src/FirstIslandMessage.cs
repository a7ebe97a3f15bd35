/*
 * Shows or hides its GameObject by toggling it active.
 */
using UnityEngine;

public class FirstIslandMessage : MonoBehaviour {

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
