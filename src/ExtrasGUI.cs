/*
 * Forwards extras-menu button calls to the credits roll and the achievements screen.
 */
using UnityEngine;

public class ExtrasGUI : MonoBehaviour {
	public CreditsMenuGUI credits;
	
	public void StartCredits()
	{
		credits.StartCredits();
	}
	
	public void ShowAchievements()
	{
		GameCenterSingleton.Instance.ShowAchievementUI();
	}
}
