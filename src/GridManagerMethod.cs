/// <summary>
/// Chooses whether grid layout is driven by tile size or map size.
/// </summary>
public enum GridManagerMethod
{
  TileSize,
  MapSize,
}
