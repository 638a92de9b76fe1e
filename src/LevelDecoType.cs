/// <summary>
/// Names the eight decoration themes a level can use for its look.
/// </summary>
public enum LevelDecoType
{
  Mine,
  Eden,
  Cave,
  Psycho,
  Dark,
  Center,
  Mantle,
  Elite,
}
