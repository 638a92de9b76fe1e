/// <summary>
/// Lists what a level load does: next, reload, menus, specific or cinematic.
/// </summary>
public enum LoadLevelAction
{
  LoadNextLevel,
  ReloadLevel,
  LoadMainMenu,
  LoadMainMenuOnLevelSelect,
  LoadMainMenuOnStore,
  LoadSpecificLevel,
  LoadLevelInCinematicMode,
}
