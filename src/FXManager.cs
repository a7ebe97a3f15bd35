/// <summary>
/// Starts the game's screen-wide effects.
/// </summary>
public class FXManager : JellySingleton<FXManager, FXManager>
{
    #region Public Methods

    public override void Init()
    {
    }

    /// <summary>
    /// Scales in the finish-island effect; the finish-island popup hides it when it closes.
    /// </summary>
    public void ShowFinishIslandFX()
    {
        FinishIslandFxObject fx = FinishIslandFxObject.Instance;
        if (fx != null)
        {
            // Run on the effect object itself, which Show activates first.
            fx.StartCoroutine(fx.Show());
        }
    }

    #endregion
}
