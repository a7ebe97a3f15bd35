using UnityEngine;

/// <summary>
/// Holds the cut-scene of the finished island's treasure chest, for the chest to play and rewind.
/// </summary>
public class TreasureChestSequence : JellySingleton<TreasureChestSequence, TreasureChestSequence>
{
    #region Fields

    public USSequencer Sequence;

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    #endregion
}
