using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

/// <summary>
/// Signs the local player in to Game Center and reports achievements through the social API.
/// </summary>
public class GameCenterSingleton
{
	private static GameCenterSingleton instance = null;

	public static GameCenterSingleton Instance {
		get {
			if (instance == null) {
				instance = new GameCenterSingleton();
			}
			return instance;
		}
	}

	public void Initialize()
	{
		if (!IsUserAuthenticated()) {
			Social.localUser.Authenticate(ProcessAuthentication);
		}
	}

	public bool IsUserAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	/// <summary>
	/// Progress is a percentage; nothing is sent before sign-in.
	/// </summary>
	public void ReportAchievementProgress(string achievementId, double progress)
	{
		if (IsUserAuthenticated()) {
			Social.ReportProgress(achievementId, progress, ProcessReportedProgress);
		}
	}

	public void ShowAchievementUI()
	{
		Social.ShowAchievementsUI();
	}

	public void ResetAchievements()
	{
		GameCenterPlatform.ResetAllAchievements(ProcessResetAchievements);
	}

	private void ProcessAuthentication(bool success)
	{
		Debug.Log("Game Center sign-in " + (success ? "succeeded" : "failed"));
	}

	private void ProcessReportedProgress(bool success)
	{
		if (!success) Debug.Log("Game Center could not report achievement progress");
	}

	private void ProcessResetAchievements(bool success)
	{
		Debug.Log("Game Center achievements reset " + (success ? "succeeded" : "failed"));
	}
}
