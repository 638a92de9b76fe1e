/// <summary>
/// Sets which of four directions a saw starts moving in.
/// </summary>
public enum SawInitialDirection
{
  Up,
  Down,
  Left,
  Right,
}
