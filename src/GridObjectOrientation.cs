/// <summary>
/// Explicit values 0 to 3 keep integer casts stable if members are reordered.
/// </summary>
public enum GridObjectOrientation
{
  _0 = 0,
  _90 = 1,
  _180 = 2,
  _270 = 3,
}
