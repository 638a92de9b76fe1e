/// <summary>
/// Lists store actions: buying either pack, removing ads or restoring purchases.
/// </summary>
public enum PackBuyType
{
  Pack1,
  Pack2,
  RemoveAds,
  RestorePacks,
}
