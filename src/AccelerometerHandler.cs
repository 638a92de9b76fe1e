/*
 * Turns the device's accelerometer into world gravity and, when the device lies flat during play,
 * freezes time behind a two-layer warning overlay. Update smooths the acceleration, maps x and y
 * into a gravity direction, and runs a timer on the z component. The hiding and canShowOrHide
 * flags decide whether the show sequence or the hide sequence may start. Each sequence is a chain
 * of iTween fades whose completion callbacks start the next step and finally set canShowOrHide
 * again. When a CameraTiltController of another tilt type exists, gravity is left to it and this
 * component removes itself.
 */
using System;
using UnityEngine;
using System.Collections;

public class AccelerometerHandler : MonoBehaviour
{
	private Vector3 acc = Vector3.zero;
	private CameraTiltController tilter;

	/// <summary>
	/// Seconds of flat device, in scaled time, before the warning shows. ShowWarning resets
	/// hideTimer to this value, so it is also the real time the device must be held tilted to hide
	/// the warning again.
	/// </summary>
	protected float hideMaxTimer = 1.25f;
	
	public bool forceDontMoveCamera;
	
	protected GameObject transistionPlane;
	protected GameObject warningPlane;
	
	[HideInInspector]
	public bool TiltPause;
	protected float hideTimer;
	
	protected WarningTexture warningTex;
	protected Player player;
	
	protected bool hiding = false;
	protected bool canShowOrHide = true;	
	
	/// <summary>
	/// Real elapsed time per frame, needed because Time.deltaTime is zero while the warning holds
	/// timeScale at 0.
	/// </summary>
	protected float realTimeDelta;
	protected float prevRealTime;
	
	public void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		tilter = GameObject.FindObjectOfType(typeof(CameraTiltController)) as CameraTiltController;
		
		if(tilter != null && tilter.GetComponent<CameraTiltController>().TiltType != TiltType.IOSAndroid)
		{
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
		
			if(!forceDontMoveCamera)
				camera.orthographicSize = 13f;
		}
		
		// Both planes are found by tag, so the scene must contain them or the renderer lines below
		// throw.
		transistionPlane = GameObject.FindGameObjectWithTag("TransitionTexture");
		warningPlane = GameObject.FindGameObjectWithTag("WarningTexture");
		warningTex = GameObject.FindObjectOfType(typeof(WarningTexture)) as WarningTexture;
		
		warningPlane.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		transistionPlane.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		
		warningPlane.renderer.enabled = false;
		transistionPlane.renderer.enabled = false;	
	}
	
	public void OnApplicationPause()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	
	public void Update()
	{
		
		realTimeDelta = Time.realtimeSinceStartup - prevRealTime;
		prevRealTime = Time.realtimeSinceStartup;
		
		if(player == null)
		{
			player = GameObject.FindObjectOfType(typeof(Player)) as Player;
		}
		
		if(tilter != null && tilter.GetComponent<CameraTiltController>().TiltType != TiltType.IOSAndroid)
		{
			Destroy(this);
			return;
		}
		else
		{
			// acc moves 99% of the way to the raw reading each frame; dampedAcc then moves only
			// deltaTime of the way from acc, e.g. 0.016 at 60 fps, and feeds the flat-device test.
			acc = Vector3.Lerp(acc, Input.acceleration, 0.99f);
			
			Vector3 dampedAcc = Vector3.Lerp(acc, Input.acceleration, Time.deltaTime);
			Vector3 tiltDirection = Vector3.zero;
			
			// Each axis has a 0.1 dead zone; outside it the value is |x|+|z| with the sign of x.
			// Example: acc (0.6, 0.6, -0.3) gives (0.9, 0.9), whose squared length of 1.62 is
			// above 1, so it is normalized to about (0.707, 0.707) and gravity heads toward about
			// (6.94, 6.94, 0).
			if(Mathf.Abs(acc.x) > 0.1f)
			{
				if(acc.x > 0)
					tiltDirection.x = (Mathf.Abs(acc.x) + Mathf.Abs(acc.z)); // acc.z is porportional to either one of the axes when the iPhone is on a horizontal plane
				else
					tiltDirection.x = -1f * (Mathf.Abs(acc.x) + Mathf.Abs(acc.z));
			}
			else
				tiltDirection.x = 0;
			
			if(Mathf.Abs(acc.y) > 0.1f)
			{
				if(acc.y > 0)
					tiltDirection.y = (Mathf.Abs(acc.y) + Mathf.Abs(acc.z)); // acc.z is porportional to either one of the axes when the iPhone is on a horizontal plane
				else
					tiltDirection.y = -1f * (Mathf.Abs(acc.y) + Mathf.Abs(acc.z));
			}
			else
				tiltDirection.y = 0;
			
			
			
			if(!hiding &&canShowOrHide && Application.loadedLevelName != StatsManager.GetMainMenuLevelName())
			{
				// hideTimer is not reset when the device tilts back before the limit, so separate
				// flat periods add up.
				if(Mathf.Abs(dampedAcc.z) > 0.6f && player != null && player.CanBeControlled)
				{
					hideTimer += Time.deltaTime;
					if(hideTimer >= hideMaxTimer )
					{
						StartCoroutine(ShowWarning());
					}
				}
			}
			else if(canShowOrHide && Application.loadedLevelName != StatsManager.GetMainMenuLevelName())
			{
				if(Mathf.Abs(dampedAcc.z) <= 0.6f)
				{
					// Counts down in real time because timeScale is 0 here; after 1.25 s held
					// tilted, the hide sequence starts.
					hideTimer -= realTimeDelta;
					if(hideTimer <= 0f)
					{
						StartCoroutine(HideWarning());
					}
				}
			}
		
			if(tiltDirection.sqrMagnitude > 1f)
				tiltDirection.Normalize();
			
			// Moves 95% toward the target each frame, so gravity follows tilt almost at once.
			Physics.gravity = Vector3.Lerp(Physics.gravity, tiltDirection * 9.81f, 0.95f);
		} 
	}
	
	public void RestoreTimeScale()
	{
		Time.timeScale = 1f;
	}
	
	
	/// <summary>
	/// Runs to completion in the StartCoroutine call, since its only yield is at the end. Clearing
	/// canShowOrHide blocks both Update branches until OnShowComplete2, and every fade sets
	/// ignoretimescale because timeScale becomes 0.
	/// </summary>
	private IEnumerator ShowWarning()
	{
		canShowOrHide = false;
		hiding = true;
				
		warningPlane.renderer.enabled = true;
		transistionPlane.renderer.enabled = true;
		
		transistionPlane.renderer.material.color = new Color(0f, 0f, 0f,0f);
		
		hideTimer = hideMaxTimer;
		Time.timeScale = 0f;
		iTween.FadeTo(transistionPlane, iTween.Hash("alpha", 1f, "time", 0.35f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "OnShowComplete1", "includechildren", false));
		
		FlurryAnalyticsBinding.LogEvent("TiltDeviceWarningSignShown", false);
		// Counts warnings across sessions; from the tenth on, achievement progress is reported
		// each time.
		PlayerPrefs.SetInt("WarningScreenShownTimes", PlayerPrefs.GetInt("WarningScreenShownTimes", 0) + 1 );
		
		if( PlayerPrefs.GetInt("WarningScreenShownTimes", 0) >= 10 )
			GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.stubborn", 110);
		
		yield return null;
	}
	
	private void OnShowComplete1()
	{
		// The onupdate callback runs OnStopWarning on every tween step, so the warning's frame
		// index is reset to 0 repeatedly during this 0.1 s fade.
		iTween.FadeTo(warningPlane, iTween.Hash("alpha", 1f, "time", 0.1f, "ignoretimescale", true,"oncompletetarget", gameObject, "oncomplete", "OnShowComplete2", "onupdatetarget", gameObject, "onupdate", "OnStopWarning",  "includechildren", false));
		transistionPlane.renderer.material.color = new Color(0f, 0f, 0f,1f);
	}
	
	private void OnStopWarning()
	{
		warningTex.StartMovingWarning();
	}
	
	private void OnShowComplete2()
	{
		canShowOrHide = true;
	}
	
	/// <summary>
	/// Reverses the show chain: the warning plane fades out over 0.25 s, then OnHideComplete1 fades
	/// the transition plane over 0.35 s, then OnHideComplete2 cleans up.
	/// </summary>
	private IEnumerator HideWarning()
	{
		canShowOrHide = false;
		hiding = false;
		iTween.FadeTo(warningPlane, iTween.Hash("alpha", 0f, "time", 0.25f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "OnHideComplete1"));
		yield return null;
	}
	
	private void OnHideComplete1()
	{
		iTween.FadeTo(transistionPlane, iTween.Hash("alpha", 0f, "time", 0.35f, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "OnHideComplete2"));		
	}
	
	private void OnHideComplete2()
	{
		warningPlane.renderer.enabled = false;
		transistionPlane.renderer.enabled = false;
		
		transistionPlane.renderer.material.color = new Color(0.5f, 0.5f, 0.5f,0f);
		warningTex.StopMovingWarning();
		
		// Time scale stays at 0 if the stored settings say the game is paused.
		if(Time.timeScale != 1f && !StatsManager.IsGamePausedInPrefs())
			RestoreTimeScale();
		
		canShowOrHide = true;
	}
}
