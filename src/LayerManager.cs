/// <summary>
/// The physics layers the game's raycasts look for.
/// </summary>
public static class LayerManager
{
    /// <summary>
    /// The layer of island ground, where debris lands.
    /// </summary>
    public const int GROUND_LAYER = 8;
}
