/*
 * A static store of progress and statistics, made mostly of thin get/set pairs over PlayerPrefs
 * keys. Many keys append a suffix to a level name, so each level gets its own entry. The medal
 * totals live only in static fields, are not written to PlayerPrefs here, and start from their
 * initial values on every run until other code sets them. SaveLevelData merges one row per
 * finished level into a tab-separated session file and/or sends a level-finished analytics event.
 * The Add counters build lifetime totals but ignore calls made while the main menu scene, whose
 * name is stored in prefs, is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class StatsManager{

  /// <summary>
  /// The Required fields have no initializer, so they are 0 as well until assigned.
  /// </summary>
  private static int allObtainedMedals = 0;
  private static int totalMedals = 0;
  private static int requiredMedalsEden;
  private static int requiredMedalsCaves;
  private static int requiredMedalsMines;
  private static int requiredMedalsAqua;
  private static int requiredMedalsPsycho;
  private static int requiredMedalsDark;
  private static int requiredMedalsCenter;
  private static int obtainedMedalsEden = 0;
  private static int obtainedMedalsCaves = 0;
  private static int obtainedMedalsMines = 0;
  private static int obtainedMedalsAqua = 0;
  private static int obtainedMedalsPsycho = 0;
  private static int obtainedMedalsDark = 0;
  private static int obtainedMedalsCenter = 0;

  public static string GetMainMenuLevelName(){
    // Defaults to "MainMenu". This name is what the Add and SetLevelExtraTimePlayed methods
    // compare the loaded scene against.
    return PlayerPrefs.GetString("MainMenuLevelName", "MainMenu");
  }

  public static void SetMainMenuLevelName(string levelName){
    PlayerPrefs.SetString("MainMenuLevelName", levelName);
  }

  public static void SetIsStandalone(int secret, bool isStandalone){
    // The flag is written only when the caller passes the matching constant. GetIsStandalone
    // likewise returns false for any other value without reading prefs.
    if(secret == 123456){
      PlayerPrefs.SetInt("IsStandalone", isStandalone ? 1 : 0);
    }
  }

  public static bool GetIsStandalone(int secret){
    if(secret == 123456){
      return PlayerPrefs.GetInt("IsStandalone", 0) == 1;
    }
    return false;
  }

  public static void SetGamePausedInPrefs(bool paused){
    PlayerPrefs.SetInt("Paused", paused ? 1 : 0);
  }

  public static bool IsGamePausedInPrefs(){
    return (PlayerPrefs.GetInt("Paused", 0) == 1);
  }

  public static bool IsLevelLocked(string levelName){
    // A missing key defaults to 1, so every level counts as locked until it is explicitly
    // unlocked. For example, "Level3" uses the key "Level3Locked".
    return PlayerPrefs.GetInt(levelName + "Locked", 1) == 1;
  }

  public static void SetLevelLocked(string levelName, bool locked){
    PlayerPrefs.SetInt(levelName + "Locked", locked ? 1 : 0);
  }

  public static bool IsShowLevelMenuPack(){
    return PlayerPrefs.GetInt("ShowLevelPack", 0) == 1;
  }

  public static void SetShowLevelMenuPack(bool show){
    PlayerPrefs.SetInt("ShowLevelPack", show ? 1 : 0);
  }

  public static bool IsShowMenuStore(){
    return PlayerPrefs.GetInt("ShowMenuStore", 0) == 1;
  }

  public static void SetShowMenuStore(bool show){
    PlayerPrefs.SetInt("ShowMenuStore", show ? 1 : 0);
  }

  public static string GetCurrentLevelPackToShow(){
    // The pack name and the pack number are stored under separate keys, and nothing here keeps
    // them in agreement.
    return PlayerPrefs.GetString("CurrentPack", "Pack0");
  }

  public static void SetCurrentLevelPackToShow(string packName){
    PlayerPrefs.SetString("CurrentPack", packName);
  }

  public static void SetCurrentLevelPackNumber(int currentPack){
    PlayerPrefs.SetInt("CurrentPackNumber", currentPack);
  }

  public static int GetCurrentLevelPackNumber(){
    return PlayerPrefs.GetInt("CurrentPackNumber", 0);
  }

  public static bool IsSavedLevelListData(){
    return PlayerPrefs.GetInt("savedLevelListData", 0) == 1;
  }

  public static void SetSavedListData(bool saved){
    PlayerPrefs.SetInt("savedLevelListData", saved ? 1 : 0);
  }

  public static string GetSavedListData(){
    // No default is given, so a missing key returns an empty string. Check IsSavedLevelListData
    // first.
    return PlayerPrefs.GetString("levelsListString");
  }

  public static void SetLevelsListString(string txt){
    // Saving the string also raises the saved flag, so IsSavedLevelListData returns true from then
    // on.
    PlayerPrefs.SetString("levelsListString", txt);
    SetSavedListData(true);
  }

  public static int GetCurrentLevel(){
    return PlayerPrefs.GetInt("CurrentLevel", 0);
  }

  public static void SetCurrentLevel(int level){
    PlayerPrefs.SetInt("CurrentLevel", level);
  }

  public static int GetCoinsAmountLevel(){
    return PlayerPrefs.GetInt("CoinsAmountLevel", 0);
  }

  public static void SetCoinsAmountLevel(int coins){
    PlayerPrefs.SetInt("CoinsAmountLevel", coins);
  }

  public static float GetTimeAmountLevel(){
    return PlayerPrefs.GetFloat("TimeAmountLevel", 0);
  }

  public static void SetTimeAmountLevel(float time){
    PlayerPrefs.SetFloat("TimeAmountLevel", time);
  }

  public static void SetHasMedalCoins(string levelName, bool hasMedal){
    // The three per-level medal flags use the level name plus MedalCoins, MedalBigCoin or
    // MedalTime, stored as 1 or 0 and read as false when missing.
    PlayerPrefs.SetInt(levelName + "MedalCoins", hasMedal ? 1 : 0);
  }

  public static bool GetHasMedalCoinsLevel(string levelName){
    return PlayerPrefs.GetInt(levelName + "MedalCoins", 0) == 1;
  }

  public static void SetHasMedalBigCoin(string levelName, bool hasMedal){
    PlayerPrefs.SetInt(levelName + "MedalBigCoin", hasMedal ? 1 : 0);
  }

  public static bool GetHasMedalBigCoinLevel(string levelName){
    return PlayerPrefs.GetInt(levelName + "MedalBigCoin", 0) == 1;
  }

  public static void SetHasMedalTime(string levelName, bool hasMedal){
    PlayerPrefs.SetInt(levelName + "MedalTime", hasMedal ? 1 : 0);
  }

  public static bool GetHasMedalTimeLevel(string levelName){
    return PlayerPrefs.GetInt(levelName + "MedalTime", 0) == 1;
  }

  public static void SetNumberOfMedalsLevel(string levelName, int medals){
    // This stored count is separate from the three flags; nothing here derives one from the
    // others.
    PlayerPrefs.SetInt(levelName + "NumberOfMedals", medals);
  }

  public static int GetNumberOfMedalsLevel(string levelName){
    return PlayerPrefs.GetInt(levelName + "NumberOfMedals", 0);
  }

  public static void SetIsNewGame(bool newGame){
    PlayerPrefs.SetInt("NewGame", newGame ? 1 : 0);
  }

  public static bool IsNewGame(){
    // Defaults to true, so a fresh install counts as a new game until it is set false.
    return PlayerPrefs.GetInt("NewGame", 1) == 1;
  }

  public static bool GetBigCoinFoundLevel(){
    // A single global key, not a per-level one, so it holds whatever was set last.
    return PlayerPrefs.GetInt("BigCoinFound", 0) == 1;
  }

  public static void SetBigCoinFoundLevel(bool coinFound){
    PlayerPrefs.SetInt("BigCoinFound", coinFound ? 1 : 0);
  }

  public static void SetDeathsLevel(string levelName, int deaths){
    PlayerPrefs.SetInt(levelName + "Deaths", deaths);
  }

  public static int GetDeathsLevel(string levelName){
    return PlayerPrefs.GetInt(levelName + "Deaths", 0);
  }

  public static void SetCurrentSessionNumber(int session){
    // Both methods must use exactly the same key string. Changing it in only one place would leave
    // the saved value unreachable.
    PlayerPrefs.SetInt("CurrentSesson", session);
  }

  public static int GetCurrentSessionNumber(){
    return PlayerPrefs.GetInt("CurrentSesson", 0);
  }
		
  /// <summary>
  /// Plain static accessors with no checks and no persistence; a value set here lasts only for the
  /// current run.
  /// </summary>
  public static int AllObtainedMedals{
    get{
      return allObtainedMedals;
    }
    set{
      allObtainedMedals = value;
    }
  }
		
  public static int TotalMedals{
    get{
      return totalMedals;
    }
    set{
      totalMedals = value;
    }
  }
		
  public static int RequiredMedalsEden {
    get{
      return requiredMedalsEden;
    }
    set{ 
      requiredMedalsEden = value;
    }
  }
		
  public static int RequiredMedalsCaves {
    get{ 
      return requiredMedalsCaves;
    }
    set{ 
      requiredMedalsCaves = value;
    }
  }

  public static int RequiredMedalsMines {
    get{
      return requiredMedalsMines;
    }
    set{
      requiredMedalsMines = value;
    }
  }

  public static int RequiredMedalsAqua {
    get{
      return requiredMedalsAqua;
    }
    set{
      requiredMedalsAqua = value;
    }
  }

  public static int RequiredMedalsPsycho {
    get{
      return requiredMedalsPsycho;
    }
    set {
      requiredMedalsPsycho = value;
    }
  }
  public static int RequiredMedalsDark {
    get{
      return requiredMedalsDark;
    }
    set {
      requiredMedalsDark = value;
    }
  }

  public static int RequiredMedalsCenter {
    get{
      return requiredMedalsCenter;
    }
    set {
      requiredMedalsCenter = value;
    }
  }

  /* NUMERO DE MEDALLAS OBTENIDAS */
  public static int ObtainedMedalsEden {
    get{
      return obtainedMedalsEden;
    }
    set {
      obtainedMedalsEden = value;
    }
  }
		
  public static int ObtainedMedalsCaves {
    get{
      return obtainedMedalsCaves;
    }
    set{
      obtainedMedalsCaves = value;
    }
  }
		
  public static int ObtainedMedalsMines {
    get{
      return obtainedMedalsMines;
    }
    set {
      obtainedMedalsMines = value;
    }
  }

  public static int ObtainedMedalsAqua {
    get{
      return obtainedMedalsAqua;
    }
    set{
      obtainedMedalsAqua = value;
    }
  }

  public static int ObtainedMedalsPsycho {
    get{
      return obtainedMedalsPsycho;
    }
    set {
      obtainedMedalsPsycho = value;
    }
  }

  public static int ObtainedMedalsDark {
    get{
      return obtainedMedalsDark;
    }
    set {
      obtainedMedalsDark = value;
    }
  }
  public static int ObtainedMedalsCenter {
    get{
      return obtainedMedalsCenter;
    }
    set {
      obtainedMedalsCenter = value;
    }
  }

  public static int GetCurrentPageTheme(){
    return PlayerPrefs.GetInt("CurrentPageTheme", 0);
  }

  public static void SetCurrentPageTheme(int page){
    PlayerPrefs.SetInt("CurrentPageTheme", page);
  }

  /// <summary>
  /// Records one finished level in two independent ways. useDataFileSaving merges a row into the
  /// session file, and useFlurry sends analytics events. Either, both or neither may run.
  /// </summary>
  public static void SaveLevelData(int session, string levelname, int levelnumber, int deaths, int totaltime, int singleTime, int coins, bool bigcoin, int totalMedalsLevel, bool hasCoinsMedal, bool hasTimeMedal, int totalMedals, bool useFlurry, bool useDataFileSaving)
  {
    if(useDataFileSaving){
      // Creates the Analytics folder under persistentDataPath on first use. Each session number
      // gets its own file; session 3, for example, writes Session_3.txt.
      if(!Directory.Exists(Application.persistentDataPath + "/Analytics")){
        Directory.CreateDirectory(Application.persistentDataPath + "/Analytics");
      }
      string path = Application.persistentDataPath + "/Analytics/Session_" + session + ".txt";
      List<string> lineas = new List<string>();

      bool found = false;
      bool foundLevel = false;
      // An existing file is rebuilt line by line. Lines containing "LevelNumber" or "Date" are
      // kept, and the old TotalMedalsInGame footer is dropped because a new one is written at the
      // end. Every other line is treated as a data row.
      if(File.Exists(path)){
        string[] lines = File.ReadAllLines(path);
        foreach (string line in lines) {
          if(line.Contains("LevelNumber") || line.Contains("Date")){
            lineas.Add(line);
          }else{
            if(line.Contains("TotalMedalsInGame")){
              continue;
            }
            // The level name is field 1 after splitting on tabs with empty entries removed, so
            // each data row must hold at least two fields.
            string saveLevelname = line.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1];
            if(saveLevelname == levelname){ // Si el nombre del nivel en el archivo es igual a nuestro nivel, 
              foundLevel = true;
              lineas.Add(line);
            }else{
              // Rows for the same level are kept, and the new row goes right after the first run
              // of them. Example: rows A, B, C while saving B give A, B, new B, C, because C is
              // the first non-matching row after B.
              if(foundLevel && !found){ 
                lineas.Add(string.Empty + levelnumber + "\t" + levelname + "\t" + totaltime + "\t" + singleTime + "\t" + coins + "\t" + bigcoin + "\t" + deaths + "\t" + totalMedalsLevel + "\t" + hasCoinsMedal + "\t" + hasTimeMedal);
                found = true;
              }
              lineas.Add(line);
            }
          }
        }
        // If the level never appears, or its rows end the file, found stays false and the new row
        // is appended after all existing rows.
        if(!found){
          lineas.Add(string.Empty + levelnumber + "\t" + levelname + "\t" + totaltime + "\t" + singleTime + "\t" + coins + "\t" + bigcoin + "\t" + deaths + "\t" + totalMedalsLevel + "\t" + hasCoinsMedal + "\t" + hasTimeMedal);      
        }
      }else{
        // A new file gets a date line, then a header whose column order matches the field order of
        // the row after it.
        lineas.Add("Date: " + DateTime.Now);
        lineas.Add("LevelNumber\tLevelName\tTotalTime\tLastTime\tCoins\tBigcoin\tDeaths\tTotalMedalsLevel\tCoinMedal\tTimeMedal");
        lineas.Add(string.Empty + levelnumber + "\t" + levelname + "\t" + totaltime + "\t" + singleTime + "\t" + coins + "\t" + bigcoin + "\t" + deaths + "\t" + totalMedalsLevel + "\t" + hasCoinsMedal + "\t" + hasTimeMedal);
      }
      // The footer is always written as the last line, replacing any earlier footer, and
      // WriteAllLines then overwrites the whole file.
      lineas.Add("TotalMedalsInGame: " + totalMedals);
      File.WriteAllLines(path, lineas.ToArray());
    }

    if(useFlurry){
      // All event values are strings, and the bools become "True" or "False". totalMedalsLevel and
      // totalMedals are not sent. A second event is named from the scene's build index, so index 4
      // gives "LevelFinished_4".
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      dictionary.Add("levelName", levelname);
      dictionary.Add("levelNumber", levelnumber.ToString());
      dictionary.Add("deaths", deaths.ToString());
      dictionary.Add("totalTime", totaltime.ToString());
      dictionary.Add("singleTime", singleTime.ToString());
      dictionary.Add("coins", coins.ToString());
      dictionary.Add("bigCoin", bigcoin.ToString());
      dictionary.Add("hasCoinsMedal", hasCoinsMedal.ToString());
      dictionary.Add("hasTimeMedal", hasTimeMedal.ToString());
      FlurryAnalyticsBinding.LogEventWithParameters("LevelFinished", dictionary.Count, dictionary, false);
      GA.API.Design.NewEvent("LevelFinished_" + Application.loadedLevel);
    }
  }

  public static void AddTotalTimePlayed(float timePlayed){
    // Time spent while the main menu scene is loaded is not added to the total.
    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
      float currentTime = PlayerPrefs.GetFloat("TotalTimePlayed", 0);
      PlayerPrefs.SetFloat("TotalTimePlayed", currentTime + timePlayed);
    }
  }

  public static void AddOneMoreDeath(DeathReason reason){
    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
      // Each counted death raises two counters: the overall "Deaths" and a per-reason key built
      // from the enum name, so Voltage uses "VoltageDeaths".
      int deathsAmount = PlayerPrefs.GetInt("Deaths", 0);
      PlayerPrefs.SetInt("Deaths", deathsAmount + 1);

      int deathReasonCurrentDeathAmount = PlayerPrefs.GetInt(reason.ToString() + "Deaths", 0);
      PlayerPrefs.SetInt(reason.ToString() + "Deaths", deathReasonCurrentDeathAmount + 1);
    }
  }

  public static void AddOneMoreJump(){
    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
      int currentJumps = PlayerPrefs.GetInt("Jumps", 0);
      PlayerPrefs.SetInt("Jumps", currentJumps + 1);
      // After the increment the count is at least 1, so the achievement progress report is sent on
      // every counted jump.
      if(PlayerPrefs.GetInt("Jumps", 0) > 0) {
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.firstJump", 110);
      }
    }
  }

  public static void AddAirborneTime(float timeOnAir){
    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
      float currentTotalTimeOnAir = PlayerPrefs.GetFloat("TotalTimeOnAir", 0);
      PlayerPrefs.SetFloat("TotalTimeOnAir", currentTotalTimeOnAir + timeOnAir);
    }
  }

  public static void AddOneMoreEnemyDeath(){
    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
      int enemiesAmount = PlayerPrefs.GetInt("DeadEnemies", 0);
      PlayerPrefs.SetInt("DeadEnemies", enemiesAmount + 1);
      // As with jumps, the check passes after every counted enemy death, so the report is sent
      // each time.
      if(PlayerPrefs.GetInt("DeadEnemies", 0) > 0) {
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.unfriendly", 110);
      }
    }
  }

  public static bool GetIsFirstTimePlaying(){
    return  PlayerPrefs.GetInt("FirstTimePlaying", 1) == 1;
  }

  public static void SetIsFirstTimePlaying(bool firstTime){
    PlayerPrefs.SetInt("FirstTimePlaying", firstTime ? 1 : 0);
  }

  public static void SetLevelExtraTimePlayed(float timePlayed){
    if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName()){
      // Unlike the Add methods, this overwrites the stored value instead of adding to it, and it
      // still skips the main menu scene.
      PlayerPrefs.SetFloat("LevelExtraTimePlayed", timePlayed);
    }
  }

  public static float GetLevelExtraTimePlayed(){
    return PlayerPrefs.GetFloat("LevelExtraTimePlayed", 0);
  }

  public static void SetThisAppMayBeHacked(bool hacked){
    // Only stores the flag; nothing here acts on it.
    PlayerPrefs.SetInt("AppMayBeHacked", hacked ? 1 : 0);
  }

  public static bool GetThisAppMayBeHacked(){
    return PlayerPrefs.GetInt("AppMayBeHacked", 0) == 1;
  }

  public static void SetNumberOfWins(int wins){
    PlayerPrefs.SetInt("NumberOfWins", wins);
  }

  public static int GetNumberOfWins(){
    return PlayerPrefs.GetInt("NumberOfWins", 0);
  }

  public static void SetDeviceOS(int deviceOS){
    PlayerPrefs.SetInt("DeviceOS", deviceOS);
  }

  public static int GetDeviceOS(){
    return PlayerPrefs.GetInt("DeviceOS", 0);
  }

  public static void SetDeviceType(int deviceType){
    PlayerPrefs.SetInt("DeviceType", deviceType);
  }

  public static int GetDeviceType(){
    return PlayerPrefs.GetInt("DeviceType", 0);
  }

  public static void SetWasUpdatedFromOldVersion(bool updated){
    PlayerPrefs.SetInt("WasUpdatedOldVersion", updated ? 1 : 0);
  }

  public static int GetWasUpdatedFromOldVersion(){
    // Returns the raw 0 or 1 as an int, unlike its bool setter.
    return PlayerPrefs.GetInt("WasUpdatedOldVersion", 0);
  }
}
