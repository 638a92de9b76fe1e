using UnityEngine;

public class WarningGUI : MonoBehaviour
{
	
	public void DeleteAllStats()
	{
		//keep the session number and the settings
		int currentSession = StatsManager.GetCurrentSessionNumber();
		int musicOn = PlayerPrefs.GetInt("MusicON", 1);
		int soundOn = PlayerPrefs.GetInt("SoundON", 1);

		//delete stats
		PlayerPrefs.DeleteAll();
		
		// Set after DeleteAll so the new-game flag survives the wipe.
		StatsManager.SetIsNewGame(true);
		// Not a first run: the packs' rebuild must not put the settings back to their defaults.
		StatsManager.SetIsFirstTimePlaying(false);
		
		PlayerPrefs.SetInt("MusicON", musicOn);
		PlayerPrefs.SetInt("SoundON", soundOn);
		
		// Purchase state is rewritten from StoreKitManager so bought packs stay unlocked after the
		// reset.
		PlayerPrefs.SetInt("LevelPack01Unlocked", (StoreKitManager.LevelPack01Unlocked ? 1 : 0));
		PlayerPrefs.SetInt("LevelPack02Unlocked", (StoreKitManager.LevelPack02Unlocked ? 1 : 0));
		
		// Continues the session count instead of restarting it, counting the reset as a new
		// session.
		StatsManager.SetCurrentSessionNumber(currentSession+1);
		
		//reset packs
		LevelPacksGenerator packsGenerator = (LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator));
		packsGenerator.ResetPacks();
		
		//reload menu
		NewGameCheckData newGameCheckData = (NewGameCheckData)FindObjectOfType(typeof(NewGameCheckData));
		newGameCheckData.SetMenu();
		
		return;
	}
	
	
}
