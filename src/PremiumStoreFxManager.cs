using System.Collections;
using UnityEngine;

/// <summary>
/// The effects of a store purchase: coins for cash, bottles for spins. Each plays its particle
/// system and ends after AnimationTime.
/// </summary>
public class PremiumStoreFxManager : JellySingleton<PremiumStoreFxManager, PremiumStoreFxManager>
{
    #region Fields

    public ParticleSystem CashFx;
    public ParticleSystem SpinFx;

    /// <summary>
    /// How long each effect lasts, in seconds.
    /// </summary>
    public float AnimationTime = 2f;

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    public IEnumerator PlayCashAnimation()
    {
        yield return StartCoroutine(PlayFx(CashFx));
    }

    public IEnumerator PlaySpinAnimation()
    {
        yield return StartCoroutine(PlayFx(SpinFx));
    }

    #endregion

    #region Private Methods

    private IEnumerator PlayFx(ParticleSystem fx)
    {
        if (fx != null)
        {
            fx.gameObject.SetActive(true);
            fx.Play(true);
        }
        yield return new WaitForSeconds(AnimationTime);
    }

    #endregion
}
