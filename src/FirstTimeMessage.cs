/*
 * Full-screen first-time message. Show turns off the legacy input manager, removes the collider,
 * activates the object, starts a tutorial hand hint and spawns dust under the shared effects
 * container. A left click or Space press, polled in Update, turns input back on, hides the message
 * and notifies the wheel and tutorial.
 */
using UnityEngine;
using PirateKings.Input;

public class FirstTimeMessage : MonoBehaviour, ITouchable {

	public ParticleSystem DustPrefab;

    ParticleSystem _dust;

	// Update is called once per frame
	void Update ()
	{
        if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
        {
            OnTouch();
        }
	}

    public void Show()
    {
        JellySingletonHolder<LegacyInputManager,LegacyInputManager>.Instance.enabled = false;
        Destroy(GetComponent<Collider>());
        gameObject.SetActive(true);
        TutorialManager.Instance.EnableTutorialHandAnimation(TutorialAssets.HandAnimations.PressButtonAnimation, delay: 3, yOffset: 5,needFade: true);

        _dust = (ParticleSystem) Instantiate(DustPrefab);
        _dust.transform.parent = JellySingletonHolder<GeneralFxContainer,GeneralFxContainer>.Instance.transform;
        _dust.Play();
    }

    public void Hide()
	{
	    // Needs Show to have run first, because _dust is created only there.
	    Destroy(_dust.gameObject);
	    _dust = null;
	    gameObject.SetActive(false);
	}

    #region ITouchable implementation

    public void OnTouch()
    {
        JellySingletonHolder<LegacyInputManager,LegacyInputManager>.Instance.enabled = true;
        Hide();
        JellySingletonHolder<IWheel,Wheel>.Instance.FirstTimeMessage();
        TutorialManager.Instance.OnCloseFirstTimeMessage();
    }

    public void OnRelease()
    {
      
    }

    #endregion
}
