using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Sends each call as a form to the game server at address/CallName and runs its callback on the
/// frame loop. The one instance lives on its own object that survives scene loads.
/// </summary>
public class OnlineService : MonoBehaviour, IOnlineService
{
	private const string DefaultServerAddress = "http://127.0.0.1:8080";

	private static OnlineService instance = null;

	/// <summary>
	/// Made on first use, so it exists before InitOnlineService starts.
	/// </summary>
	public static OnlineService Instance {
		get {
			if (instance == null) {
				GameObject runner = new GameObject("OnlineService");
				DontDestroyOnLoad(runner);
				instance = runner.AddComponent<OnlineService>();
			}
			return instance;
		}
	}

	public string UserId = string.Empty;

	private string serverAddress = null;

	/// <summary>
	/// Reads the server address from GAME_SERVER_URL, or uses this machine.
	/// </summary>
	public void Initialize()
	{
		serverAddress = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(serverAddress)) {
			serverAddress = DefaultServerAddress;
		}
		serverAddress = serverAddress.TrimEnd('/');
	}

	public void VerifyPlayer(string iphoneId, int device_os, int device_type, Action<bool, int> verifyCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField("iphoneId", iphoneId);
		form.AddField("device_os", device_os.ToString());
		form.AddField("device_type", device_type.ToString());
		Send("VerifyPlayer", form, verifyCallback);
	}

	public void SetLevelResult(string user_id, int level_id, int currentSession, string levelName, int deaths, int grabbedCoins, int time, int best_time, int totalMedals, bool bigCoinValue, int numberOfMedalsLevel, bool hasMedalCoinsLevel, bool hasMedalTimeLevel, Action<bool, int> verifyCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id", user_id);
		form.AddField("level_id", level_id.ToString());
		form.AddField("currentSession", currentSession.ToString());
		form.AddField("levelName", levelName);
		form.AddField("deaths", deaths.ToString());
		form.AddField("grabbedCoins", grabbedCoins.ToString());
		form.AddField("time", time.ToString());
		form.AddField("best_time", best_time.ToString());
		form.AddField("totalMedals", totalMedals.ToString());
		form.AddField("bigCoinValue", bigCoinValue ? "1" : "0");
		form.AddField("numberOfMedalsLevel", numberOfMedalsLevel.ToString());
		form.AddField("hasMedalCoinsLevel", hasMedalCoinsLevel ? "1" : "0");
		form.AddField("hasMedalTimeLevel", hasMedalTimeLevel ? "1" : "0");
		Send("SetLevelResult", form, verifyCallback);
	}

	public void SetLevelResultDeath(string user_id, int level_id, int currentSession, string die_reason, Action<bool, int> verifyCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id", user_id);
		form.AddField("level_id", level_id.ToString());
		form.AddField("currentSession", currentSession.ToString());
		form.AddField("die_reason", die_reason);
		Send("SetLevelResultDeath", form, verifyCallback);
	}

	public void SetAdsAnalytics(string iphoneId, int type, int recordEvent, Action<bool, int> verifyCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField("iphoneId", iphoneId);
		form.AddField("type", type.ToString());
		form.AddField("recordEvent", recordEvent.ToString());
		Send("SetAdsAnalytics", form, verifyCallback);
	}

	private void Send(string callName, WWWForm form, Action<bool, int> callback)
	{
		// A level loaded on its own has not run InitOnlineService.
		if (serverAddress == null) Initialize();
		StartCoroutine(SendCoroutine(new WWW(serverAddress + "/" + callName, form), callback));
	}

	private IEnumerator SendCoroutine(WWW www, Action<bool, int> callback)
	{
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			callback(true, 0);
		} else {
			// The error starts with the HTTP status, e.g. "404 Not Found"; none means no answer.
			Match status = Regex.Match(www.error, @"^\d{3}\b");
			callback(false, status.Success ? int.Parse(status.Value) : -1);
		}
	}
}
