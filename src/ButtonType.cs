/// <summary>
/// Lists four button behaviours: constant, once, timed and toggled press.
/// </summary>
public enum ButtonType
{
  PressConstant,
  PressOnce,
  PressTimer,
  PressToggle,
}
