/// <summary>
/// Chooses whether death comes from distance, impact, either, or never.
/// </summary>
public enum DeathType
{
  DistanceOnly,
  ImpactOnly,
  DistanceOrImpact,
  None,
}
