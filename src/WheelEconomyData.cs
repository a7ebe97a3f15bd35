/// <summary>
/// The wheel economy as the server sends it (login and finish-island): the wheel's slots in
/// order; a spin's SlotId indexes them.
/// </summary>
public class WheelEconomyData
{
    #region Variables

    public WheelSegmentEconomy[] Segments;
    #endregion

    #region Public Functions

    public override string ToString()
    {
        return Segments == null ? "[no segments]" : "[" + string.Join(", ", (object[])Segments) + "]";
    }

    #endregion
}
