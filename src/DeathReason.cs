/// <summary>
/// Names the nine causes a player death can be recorded under.
/// </summary>
public enum DeathReason
{
  Falling,
  Spike,
  Smasher,
  Rock,
  Enemy,
  Saw,
  Fan,
  Voltage,
  Suicide,
}
