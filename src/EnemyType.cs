/// <summary>
/// Lists enemy behaviours; StandardEnemy shares GravityBased's value, so both compare equal.
/// </summary>
public enum EnemyType
{
  GravityBased,
  Patrol,
  Patrol360,
  Follow,
  Stationary,
  StandardEnemy = GravityBased,
}
