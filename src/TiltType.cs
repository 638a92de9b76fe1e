/// <summary>
/// Lists the tilt input modes: left-right drag, sphere, or device tilt.
/// </summary>
public enum TiltType
{
  DragLeftRight,
  Sphere,
  IOSAndroid,
}
