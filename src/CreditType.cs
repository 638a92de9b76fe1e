/// <summary>
/// Sorts credit entries into titles and normal lines for Credit.Type.
/// </summary>
public enum CreditType
{
  Title,
  Normal,
}
