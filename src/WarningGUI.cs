using UnityEngine;

public class WarningGUI : MonoBehaviour
{
	
	public void DeleteAllStats()
	{
		//keep the session number and the settings
		int getCurrentSession = StatsManager.GetCurrentSessionNumber();
		int sMusicOn = PlayerPrefs.GetInt("MusicON", 1);
		int sSoundOn = PlayerPrefs.GetInt("SoundON", 1);

		//delete stats
		PlayerPrefs.DeleteAll();
		
		// Set after DeleteAll so the new-game flag survives the wipe.
		StatsManager.SetIsNewGame(true);
		// Not a first run: the packs' rebuild must not put the settings back to their defaults.
		StatsManager.SetIsFirstTimePlaying(false);
		
		PlayerPrefs.SetInt("MusicON", sMusicOn);
		PlayerPrefs.SetInt("SoundON", sSoundOn);
		
		// Purchase state is rewritten from StoreKitManager so bought packs stay unlocked after the
		// reset.
		PlayerPrefs.SetInt("LevelPack01Unlocked", (StoreKitManager.LevelPack01Unlocked ? 1 : 0));
		PlayerPrefs.SetInt("LevelPack02Unlocked", (StoreKitManager.LevelPack02Unlocked ? 1 : 0));
		
		// Continues the session count instead of restarting it, counting the reset as a new
		// session.
		StatsManager.SetCurrentSessionNumber(getCurrentSession+1);
		
		//reset packs
		LevelPacksGenerator theScript = (LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator));
		theScript.ResetPacks();
		
		//reload menu
		NewGameCheckData theScript2 = (NewGameCheckData)FindObjectOfType(typeof(NewGameCheckData));
		theScript2.SetMenu();
		
		return;
	}
	
	
}
