// Stand-in for the tk2d SDK: the plain sprite.
/// <summary>
/// A plain tk2d sprite: all it holds is in <see cref="tk2dBaseSprite"/>.
/// </summary>
public class tk2dSprite : tk2dBaseSprite
{
}
