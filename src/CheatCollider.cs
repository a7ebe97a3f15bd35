/*
 * Touch target that sets the wheel's cheat value to WantedResult on release. Start destroys its
 * object unless the client reports development mode.
 */
using UnityEngine;

public class CheatCollider : MonoBehaviour, ITouchable
{
    public int WantedResult;

    void Start()
    {
        if (!JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsDevelopment)
        {
            Destroy(gameObject);
        }
    }

    public void OnTouch()
    {
        
    }

    public void OnRelease()
    {
        Debug.LogWarning("Setting Wheel.Cheat to " + WantedResult);
        JellySingletonHolder<IWheel, Wheel>.Instance.Cheat = WantedResult;
    }
}
