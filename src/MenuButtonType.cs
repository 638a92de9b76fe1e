/// <summary>
/// Lists the actions a menu button can trigger, from navigation and level loading to purchases and
/// links; Nothing lets a button do none.
/// </summary>
public enum MenuButtonType
{
  GotoRoot,
  GotoLevelSelect,
  LoadLevel,
  LoadLevelGotoPack,
  LoadNextLevel,
  ReloadLevel,
  Quit,
  CheckData,
  LoadLevelCinematic,
  GoBackToMainMenu,
  ShowTutorial,
  GotoMenuStore,
  AttemptPurchase,
  GotoRateURL,
  Nothing,
  OpenURL,
}
