using UnityEngine;

/// <summary>
/// The slot machine's buy-tokens button: the token pack of the store, shown beside the free-token
/// countdown.
/// </summary>
public class SlotMachineButton : JellySingleton<SlotMachineButton, SlotMachineButton>
{
    #region Fields

    public PremiumStoreItem Button;

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    #endregion
}
