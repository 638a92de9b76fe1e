/*
 * Resets achievements, deletes every saved preference, then reloads the current scene.
 */
using UnityEngine;

public class EraseAllButton : MonoBehaviour {
	
	public void EraseAll()
	{
		GameCenterSingleton.Instance.ResetAchievements();
		
		PlayerPrefs.DeleteAll();
		
		Application.LoadLevel(Application.loadedLevelName);
	}
}
