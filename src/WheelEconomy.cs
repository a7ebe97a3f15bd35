#region Using Directives

using System.Collections.Generic;
#endregion

/// <summary>
/// The client's copy of the wheel economy of the player's current island: which slot gives what.
/// Built from the server's <see cref="WheelEconomyData"/>, which is always replaced as a whole.
/// </summary>
public class WheelEconomy
{
    #region Variables

    private readonly WheelSegmentEconomy[] _segments;
    #endregion

    #region Public Functions

    /// <summary>
    /// Copies the slots of the data; null data gives an economy without slots.
    /// </summary>
    public WheelEconomy(WheelEconomyData data)
    {
        var segments = new List<WheelSegmentEconomy>();
        if (data != null && data.Segments != null)
        {
            foreach (var segment in data.Segments)
            {
                segments.Add(segment == null ? null : new WheelSegmentEconomy(segment.EconomyType, segment.Amount));
            }
        }
        _segments = segments.ToArray();
    }

    /// <summary>
    /// The economy of the slot a spin stopped on, or null when there is no such slot.
    /// </summary>
    public WheelSegmentEconomy GetEconomyForSlot(int slotId)
    {
        if (slotId < 0 || slotId >= _segments.Length)
        {
            return null;
        }
        return _segments[slotId];
    }

    public override string ToString()
    {
        return "[" + string.Join(", ", (object[])_segments) + "]";
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Number of slots on the wheel.
    /// </summary>
    public int SlotCount
    {
        get { return _segments.Length; }
    }

    /// <summary>
    /// The slots in wheel order.
    /// </summary>
    public IList<WheelSegmentEconomy> Segments
    {
        get { return _segments; }
    }

    #endregion
}
