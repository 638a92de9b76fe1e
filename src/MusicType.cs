/// <summary>
/// Names the music tracks, covering level themes plus main, intro and outro.
/// </summary>
public enum MusicType
{
  Mine,
  Eden,
  Cave,
  Psycho,
  Dark,
  Center,
  Main,
  Intro,
  Outro,
  Mantle,
}
