/*
 * Shows one menu section and hides the others when the button is released, after logging the
 * tapped button's analytics event. OnButtonInitialize runs once from GeneralButton.Start and
 * caches every object tagged MenuSection, the scene's BoxColliders and a second AudioSource used
 * for the whoosh sounds. In the main menu scene, the chosen section is centred and scaled in while
 * the others shrink away through RemoveMenu, and DisableButtons switches colliders off during the
 * animations. In other scenes, sections are placed relative to the camera or parked off-screen. In
 * both cases, level packs inside each section are pushed away and the background is switched when
 * a MainMenuBGK exists.
 */
using UnityEngine;
using System.Collections;

public class ButtonGotoMenuSection : GeneralButton 
{
	/// <summary>
	/// Position of the shown section in the main menu scene. A level pack whose local position
	/// equals the negation of this value is left in place by the level-pack loop below.
	/// </summary>
	private Vector3 centerPosition = new Vector3(512, -384, 0);	
	
	[SerializeField]
	private GameObject menuSectionToGo;
	
	[SerializeField]
	private AudioClip whooshEnterSound;
	
	[SerializeField]
	private AudioClip whooshLeaveSound;

	[SerializeField]
	private string buttonTag = string.Empty;
	
	[SerializeField]
	public string ButtonTag
	{
		set{ buttonTag = value; }
		get{ return buttonTag; }
	}
	
	public GameObject MenuSectionToGo
	{
		get { return menuSectionToGo; }
		set { menuSectionToGo = value; }
	}
	
	/// <summary>
	/// Filled once in OnButtonInitialize, so sections or colliders created later are not in these
	/// arrays.
	/// </summary>
	private GameObject[] menuObjs;
	private BoxCollider[] allBoxColliders;
	/// <summary>
	/// A separate source, so whooshes play alongside GeneralButton's release sound instead of
	/// replacing its clip.
	/// </summary>
	private AudioSource myOtherAudio;
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
		
		menuObjs = GameObject.FindGameObjectsWithTag("MenuSection");
		allBoxColliders = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
		
		myOtherAudio = gameObject.AddComponent<AudioSource>();
		
	}
	
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp();
		
		// Only these five tags log an event to both Flurry and GA. Any other tag, including the
		// empty default, logs nothing here.
		switch (buttonTag) 
		{
			case "ButtonContinue":
				FlurryAnalyticsBinding.LogEvent("ButtonContinue");
				GA.API.Design.NewEvent("event:ButtonContinue");
				
				try{
					// ButtonContinue also sends the ThemeLevelsMenu's LevelPacksGenerator to level
					// select. If that object or component is absent, the exception is only logged
					// and the section switch below still runs.
					GameObject theme = GameObject.Find("ThemeLevelsMenu");
					LevelPacksGenerator lpg = theme.GetComponent<LevelPacksGenerator>();
					lpg.GotoLevelSelect();
				}catch(System.Exception e){
					Debug.Log("Exception");
				}
				break;
			
			case "ButtonNewGame":
				FlurryAnalyticsBinding.LogEvent("ButtonNewGame");
				GA.API.Design.NewEvent("event:ButtonNewGame");
				break;
			
			case "ButtonOptions":
				FlurryAnalyticsBinding.LogEvent("ButtonOptions");
				GA.API.Design.NewEvent("event:ButtonOptions");
				break;

			case "ButtonLevelSelect":
				FlurryAnalyticsBinding.LogEvent("ButtonLevelSelect");
				GA.API.Design.NewEvent("event:ButtonLevelSelect");
				break;

			case "ButtonStoreRemoveAds":
				FlurryAnalyticsBinding.LogEvent("ButtonStoreRemoveAds");
				GA.API.Design.NewEvent("event:ButtonStoreRemoveAds");
				break;
			default:
				break;
		}
		
		if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
		{
			//play woosh leave sound efect
			PlayWhooshLeaveSound(0.2f);
		}
	 
		foreach (GameObject menuObj in menuObjs) 
		{
			// If this is the main menu level
			if(Application.loadedLevelName.Equals(StatsManager.GetMainMenuLevelName()))
			{
				// If we're showing this one
				if(menuObj.Equals(menuSectionToGo))
				{
					// Resetting the scale to one makes ScaleFrom grow the section from zero back
					// to full size after a 0.5 s delay, while the other sections shrink over 0.4
					// s.
					menuObj.transform.position = centerPosition;
					menuObj.transform.localScale = Vector3.one;
					iTween.ScaleFrom(menuObj, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
					// The enter whoosh is delayed 0.5 s to match the scale-in delay; the leave
					// whoosh above plays at 0.2 s.
					PlayWhooshEnterSound(0.5f);

					MakeEdenScaleUpDown(menuObj);
				}
				else
				{
					// Stops the Eden pulse before ThemeMenu shrinks, so its button is back at
					// scale one when the menu is shown again.
					StopMakeEdenScaleUpDown(menuObj);

					StartCoroutine(RemoveMenu(menuObj));

					FlurryAnalyticsBinding.LogEvent("RateReview_NO");
				}
			}
			else
			{
				if(menuObj.Equals(menuSectionToGo))
				{
				
					// Outside the main menu, the section follows the camera: same x, 1.55 units
					// below its y, and z of 0. Example: a camera at (3, 2, -10) puts the section
					// at (3, 0.45, 0).
					menuObj.transform.position = Vector3.zero + Camera.main.transform.position.x * Vector3.right + (Camera.main.transform.position.y - 1.55f) * Vector3.up;
					
					if(menuObj.name == "PauseSimpleGUI"){
						// Pins the pause button at 7.5% of the screen width and 90% of its height,
						// 100 units in front of the camera, and tints it half grey at half alpha.
						menuObj.transform.Find("PauseMenuButton").position = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth * 0.075f,Camera.main.pixelHeight*0.9f,100f));
						menuObj.transform.Find("PauseMenuButton").GetComponentInChildren<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
					}else if(menuObj.name == "NagScreen"){
						PlayWhooshLeaveSound(0.2f);
						// NagScreen is then placed in local coordinates, which overrides the world
						// position set above, and scales in with both whooshes like a main menu
						// section.
						menuObj.transform.localPosition = new Vector3(0, 0.5f, 90);
						menuObj.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0) );
						iTween.ScaleFrom(menuObj, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
						PlayWhooshEnterSound(0.5f);
					}  
				}
				else
				{
					if(menuObj.name == "WinGUI") 
					{
						Vector3 pos = menuObj.transform.localPosition;
						// If this menu was already shown, slide it out of the screen
						if(pos.x != 1000)
						{
							StartCoroutine(RemoveMenu(menuObj));
						}
						else 
						{
							// If it wasn't shown just yet, just move it off-screen, no animation
							menuObj.transform.position = new Vector3(1000, -1000, 0);
						}
					}
					else 
					{
						// Else move this menu off-screen, no animation
						menuObj.transform.position = new Vector3(1000, -1000, 0);
					}
				}
			}
			
			// Always remove level packs.
			foreach(Transform child in menuObj.transform)
				if(child.CompareTag("LevelPack")) 
				{
					if( child.transform.localPosition != -centerPosition)
						child.transform.localPosition = new Vector3 (10000, 0, 0);
				}
			
			// Fix Background
			if(FindObjectOfType(typeof(MainMenuBGK)) != null) 
			{
				((MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK))).SwitchBackgroundTo( ((LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator))).LevelLockedDecoType , 0.5f);
		}	}
		
		// If this is the main menu, disable buttons so the user can't touch
		// them during the scaling animations
		if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName()) 
		{
			// Colliders come back 0.55 s after this tap.
			StartCoroutine(DisableButtons());
		}
	}
	
	/// <summary>
	/// While Level026 is locked, makes ThemeMenu's ButtonThemeEden pulse endlessly between 110% and
	/// its current size. Any other menu is ignored.
	/// </summary>
	private void MakeEdenScaleUpDown(GameObject menu)
	{
			if( menu.name == "ThemeMenu" ) 
			{
				if(StatsManager.IsLevelLocked("Level026")) //level 26 is the first level of eden !
				{	
					iTween.ScaleFrom(menu.transform.FindChild("ButtonThemeEden").gameObject, iTween.Hash("scale", menu.transform.FindChild("ButtonThemeEden").localScale * 1.1f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
				}
			}
		
	}
	
	/// <summary>
	/// Undoes MakeEdenScaleUpDown by stopping every iTween on the Eden button and setting its scale
	/// back to one, whether or not it was pulsing.
	/// </summary>
	private void StopMakeEdenScaleUpDown(GameObject menu)
	{
		if( menu.name == "ThemeMenu" ) 
		{
			iTween.Stop(menu.transform.FindChild("ButtonThemeEden").gameObject);
			menu.transform.FindChild("ButtonThemeEden").localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Shrinks the menu to zero over 0.4 s, then parks it at (10000, 10000, 0). Its scale stays
	/// zero until a later show resets it to one.
	/// </summary>
	private IEnumerator RemoveMenu(GameObject menu)
	{
		iTween.ScaleTo(
			menu, 
			iTween.Hash(
				"scale", Vector3.zero, 
				"time", 0.4f, 
				"easetype", iTween.EaseType.easeInBack));
		
		yield return new WaitForSeconds(0.4f);
		menu.transform.position = new Vector3(10000, 10000, 0);
	}
	
	private IEnumerator DisableButtons()
	{
		// Only colliders that exist, are enabled and are not tagged Wall are switched off and
		// remembered. Colliders that were already off therefore stay off when the rest come back.
		System.Collections.Generic.List<BoxCollider> newcols = new System.Collections.Generic.List<BoxCollider>();
		
		// Disable the buttons so they can't be touched...
		foreach(BoxCollider col in allBoxColliders) 
		{
			if( col != null && !col.CompareTag("Wall") && col.enabled == true )
			{
				col.enabled = false;
				newcols.Add(col);
			}
		}
		
		// While the animations are being played :P
		yield return new WaitForSeconds(0.55f);
		
		// The re-enable them!
		foreach(BoxCollider col in newcols) 
		{
			if(col != null) col.enabled = true;
		}
	}
	
	/// <summary>
	/// Both whoosh helpers play only when the SoundON pref is 1 (the default when it is unset) and
	/// a clip is assigned. iTween.Stab plays the clip on myOtherAudio after the delay, at the
	/// AudioManager volume.
	/// </summary>
	private void PlayWhooshEnterSound(float delay) 
	{
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && whooshEnterSound != null) 
		{
			iTween.Stab(gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshEnterSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshEnterVolume));
		}
	}
	
	private void PlayWhooshLeaveSound(float delay) 
	{
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && whooshLeaveSound != null) 
		{
			iTween.Stab(gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshLeaveSound, "delay", delay , "volume", AudioManager.Instance.GUIButtonWhooshExitVolume));
		}
	}
}
