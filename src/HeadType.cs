/// <summary>
/// Lists the head options, with Nothing as the default zero value.
/// </summary>
public enum HeadType
{
  Nothing,
  Pumpkin,
}
