/// <summary>
/// Declares the calls an online backend supports: setup, player verification, level results, death
/// reports and ad analytics. Every method except Initialize takes a callback with a bool and an
/// int, so implementations report their outcome through it instead of a return value.
/// </summary>
public interface IOnlineService
{
  void Initialize();

  void VerifyPlayer(string iphoneId, int device_os, int device_type, System.Action<bool, int> verifyCallback);

  void SetLevelResult(string user_id, int level_id, int currentSession, string levelName, int deaths, int grabbedCoins, int time, int best_time, int totalMedals, bool bigCoinValue, int numberOfMedalsLevel, bool hasMedalCoinsLevel, bool hasMedalTimeLevel, System.Action<bool, int> verifyCallback);

  void SetLevelResultDeath(string user_id, int level_id, int currentSession, string die_reason, System.Action<bool, int> verifyCallback);

  void SetAdsAnalytics(string iphoneId, int type, int recordEvent, System.Action<bool, int> verifyCallback);
}
