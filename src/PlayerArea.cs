/// <summary>
/// Names the six player areas, starting with Playroom as value zero.
/// </summary>
public enum PlayerArea
{
  Playroom,
  Area2,
  Area3,
  Area4,
  Area5,
  Area6,
}
