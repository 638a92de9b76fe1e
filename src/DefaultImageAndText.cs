/// <summary>
/// Picks the default image and text set between two device kinds.
/// </summary>
public enum DefaultImageAndText
{
  iPad,
  iPhone,
}
