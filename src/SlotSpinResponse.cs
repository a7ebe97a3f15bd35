/// <summary>
/// A slot machine spin: the result and what it gave, and the tokens left.
/// </summary>
public class SlotSpinResponse : BaseServerResponse
{
    #region Variables

    public SlotMachineResultType Result;
    public InAppType RewardType;
    public int RewardAmount;

    /// <summary>
    /// Same meaning as in <see cref="GetSlotSpinsAmountResponse"/> (and NextFreeSlotSpinSeconds and
    /// FreeSpinsToOpenChest as in <see cref="LoginResponse"/>), after this spin.
    /// </summary>
    public bool HasFreeSpin;
    public int NextFreeSlotSpinSeconds;
    public int SlotSpinTokens;
    public int FreeSpinsToOpenChest;
    #endregion
}
