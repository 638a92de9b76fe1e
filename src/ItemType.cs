/// <summary>
/// Lists the collectible item kinds an item can be: coin or trophy.
/// </summary>
public enum ItemType
{
  Coin,
  Trophy,
}
