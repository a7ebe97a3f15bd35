/// <summary>
/// The slot machine's treasure chest opened: what it gave (the new totals are in PlayerState).
/// </summary>
public class OpenChestResponse : BaseServerResponse
{
    #region Variables

    public InAppType RewardType;
    public int RewardAmount;

    /// <summary>
    /// Same meaning as in <see cref="LoginResponse"/>, after this chest.
    /// </summary>
    public int FreeSpinsToOpenChest;
    #endregion
}
