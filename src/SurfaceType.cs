/// <summary>
/// Marks a surface as sticky or slippery for the things touching it.
/// </summary>
public enum SurfaceType
{
  Sticky,
  Slippery,
}
