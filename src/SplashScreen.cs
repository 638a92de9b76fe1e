/*
 * Runs the splash sequence. Awake adds a black camera fade. A coroutine then swaps the logos after
 * half a second, shows the loading text three seconds later, picks the main-menu scene name and
 * loads that scene asynchronously.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {
	
	public Camera theCamera;
	public GameObject textLoading;
	
	public GameObject LogoIntroLoading;
	public GameObject LogosCorpLoading;
	
	public void Awake()
	{
		iTween.CameraFadeAdd(iTween.CameraTexture(Color.black));
	}
	
	
	// Use this for initialization
	public void Start () {
		StartCoroutine(LoadTheLevel());
	}
	
	IEnumerator LoadTheLevel()
	{
		CutsceneIntro.CheckForAspectRatio();
		
		Vector3 cameraInitialPosition = theCamera.transform.position;
		
		yield return new WaitForSeconds(0.5f);
		LogoIntroLoading.transform.position = new Vector3(500, 500, 0);
		LogosCorpLoading.transform.position = Vector3.zero;
		
		theCamera.transform.position = cameraInitialPosition;
		
		yield return new WaitForSeconds(3f);
		textLoading.renderer.enabled = true;
		
		Resources.UnloadUnusedAssets();
		
		// The stored main-menu name decides which scene loads next, so it must be set before
		// GetMainMenuLevelName is read below.
		if(StatsManager.GetIsStandalone(123456))
		{
			StatsManager.SetMainMenuLevelName("MainMenu_Standalone");
		}
		else
		{
			StatsManager.SetMainMenuLevelName("MainMenu");
		}
		
		Application.LoadLevelAsync(StatsManager.GetMainMenuLevelName());
	}
	
	static void DisableColliders()
	{
		// Disables every BoxCollider in the scene except those tagged Wall.
		BoxCollider[] colliders = (BoxCollider[])Object.FindSceneObjectsOfType(typeof(BoxCollider));	
		
		foreach(BoxCollider coll in colliders)
		{
			if(!coll.CompareTag("Wall"))
			{
				coll.enabled = false;
			}
		}
	}
}
