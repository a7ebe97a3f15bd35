// Stand-in for the ex2D SDK: a sprite drawn in a layer.
/// <summary>
/// An ex2D sprite that belongs to a layer; all it holds is in <see cref="exSpriteBase"/>.
/// </summary>
public class exLayeredSprite : exSpriteBase
{
}
