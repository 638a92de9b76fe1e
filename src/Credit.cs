/// <summary>
/// Holds one credits entry: a time, its credit type and text.
/// </summary>
internal struct Credit
{
  public float Time;
  public CreditType Type;
  public string Text;
}
