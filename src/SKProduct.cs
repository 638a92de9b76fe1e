/// <summary>
/// Holds a store product's id, name and price, all kept as strings.
/// </summary>
public struct SKProduct
{
  public string id;

  public string name;

  public string price;
}
