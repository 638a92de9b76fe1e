/*
 * Turns an object with a box collider into a clickable menu button: each frame that its mesh is
 * visible it raycasts from the main camera at mouse or touch input. A press on it darkens its mesh
 * and text. A later release over it runs the action chosen by the serialized type: showing and
 * hiding MenuSection-tagged objects with iTween, paging through level packs, loading scenes behind
 * a fading transition texture, starting purchases, opening URLs or logging analytics events. Start
 * saves the colours that release and Locked restore, and Awake adds the two audio sources the
 * sound methods use. Every accepted release ends by applying the pause flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// The box collider is what the raycasts hit, and they are compared against this game object.
/// DisableColliders and DisableButtons also work only on BoxColliders.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class MenuButton : MonoBehaviour {
    public Color OriginalTextColor
    {
        get { return originalTextColor; }
        set { this.originalTextColor = value; }
    }
	
	public MenuButtonType ButtonType
	{
		get{return this.type;}
		set{ this.type=value;}
		
	}
	
	/// <summary>
	/// Selects which branch of OnMouseUpTouch runs on release.
	/// </summary>
	[SerializeField] private MenuButtonType type;
	/// <summary>
	/// Read at the end of every accepted release. True sets timeScale to 0 and lets the screen
	/// sleep; false sets timeScale to 1 and keeps the screen awake. Both cases store the pause
	/// state through StatsManager.
	/// </summary>
	[SerializeField] private bool pause;
	/// <summary>
	/// Used only for the upward message named by sendMessageUpwardsFunction.
	/// </summary>
	[SerializeField] private SendMessageOptions messageOptions; 
	
	/// <summary>
	/// Its meaning depends on type. It is a section name for GotoRoot, "PackN" for GotoLevelSelect,
	/// a scene name for the load types, a purchase key, a URL, an object name for ShowTutorial, or
	/// two comma-separated section names for CheckData.
	/// </summary>
	[SerializeField] private string typeParameters=string.Empty;
	/// <summary>
	/// When non-empty, this message is sent upwards on release before the type branch runs.
	/// </summary>
	[SerializeField] private string sendMessageUpwardsFunction=string.Empty;
	[SerializeField] private string flurryEventToSend=string.Empty;
	
	/// <summary>
	/// Sections shown in the main menu scene are moved here, and level packs are placed at its
	/// negation in local space. So a pack at local -centerPosition inside a section at
	/// centerPosition with unit scale lands at world zero, which GotoLevelSelect uses to find the
	/// pack on screen.
	/// </summary>
	private Vector3 centerPosition = new Vector3(512,-384,0);
	
	/// <summary>
	/// While true, a release does nothing and a press does not darken the button.
	/// </summary>
	private bool locked;
	[SerializeField] private AudioClip buttonReleaseSound;
	[SerializeField] private AudioClip whooshEnterSound;
	[SerializeField] private AudioClip whooshLeaveSound;
	
	/// <summary>
	/// The default is replaced in Start by the mesh material colour. It is written back on release
	/// and when unlocking.
	/// </summary>
	private Color originalColor = Color.gray;
    /// <summary>
    /// Start stores the colour of the last TextMesh found, so several differently coloured texts
    /// all get that one colour back on restore.
    /// </summary>
    private Color originalTextColor = Color.black;
	
	private Camera theCamera;
	private int levelNumber;//stores what level it should load, if it has to
	
	private Renderer myRenderer;
	/// <summary>
	/// Set by every press on this button, even a locked one, and cleared by any release.
	/// OnMouseUpTouch requires it, so releasing over the button without pressing it first does
	/// nothing.
	/// </summary>
	private bool mouseDown;
	
	/// <summary>
	/// Two sources let the release click overlap a whoosh; the enter and leave whooshes share
	/// myOtherAudio.
	/// </summary>
	private AudioSource myAudio;
	private AudioSource myOtherAudio;
	
	/// <summary>
	/// LoadLevel writes this number to StatsManager before loading the scene.
	/// </summary>
	public int LevelNumber
	{
		get{return this.levelNumber;}
		set{ this.levelNumber=value;}
		
	}
	
	public string TypeParameters
	{
		get{return this.typeParameters;}
		set{ this.typeParameters=value;}
		
	}
	
	public Color OriginalColor
	{
		get{return this.originalColor;}
		set{ this.originalColor=value;}
		
	}
	
	public bool Locked
	{
		get{return this.locked;}
		// Locking sets the mesh to a fixed dark grey and halves each text RGB channel: white
		// (1,1,1) becomes (0.5,0.5,0.5) and black stays black. Unlocking writes back the colours
		// saved in Start, so values set before Start use the field defaults.
		set{ 
			this.locked=value;
			if(this.locked)
			{
				GetComponentInChildren<MeshRenderer>().material.color=new Color(0.25f,0.25f,0.25f,1);
				foreach (TextMesh textMesh in this.GetComponentsInChildren<TextMesh>())
				{
					textMesh.renderer.material.color = new Color(originalTextColor.r/2, originalTextColor.g/2, originalTextColor.b/2, 1);
				}
				
			}
			else
			{
				GetComponentInChildren<MeshRenderer>().material.color=originalColor;
				foreach (TextMesh textMesh in this.GetComponentsInChildren<TextMesh>())
				{
					textMesh.renderer.material.color = originalTextColor;
				}
			}
		}
		
	}
	
	/// <summary>
	/// The sources are added here so they exist before Start and before any sound method runs.
	/// </summary>
	public void Awake()
	{
		myAudio = gameObject.AddComponent<AudioSource>();
		myOtherAudio = gameObject.AddComponent<AudioSource>();
		
		
	}
	
	// Use this for initialization
	public void Start () {
		// This colour is read before the highlight below is applied, so release and unlock restore
		// the material's own colour, not the highlight.
		originalColor = GetComponentInChildren<MeshRenderer>().material.color;
		
		theCamera = Camera.main;
		
		myRenderer = GetComponentInChildren<MeshRenderer>();
		
		foreach (TextMesh textMesh in this.GetComponentsInChildren<TextMesh>())
		{
			this.originalTextColor = textMesh.renderer.material.color;
		}
		
		// Cinematic and back-to-menu buttons get a fixed highlight colour as their resting look.
		if(this.type == MenuButtonType.LoadLevelCinematic || this.type == MenuButtonType.GoBackToMainMenu) {
			GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
		}

	}
	
	// Update is called once per frame
	public void Update () {
		// myRenderer comes from Start. Hidden buttons skip input polling entirely.
		if(myRenderer.isVisible)
		{
			DetectTouch();
		}
	}
	
	
	
	public void OnMouseUpTouch()
	{
		// A locked button, or a release not preceded by a press on this button, takes no action
		// and does not touch the pause state.
		if(this.locked || !(mouseDown))
		{
			return;
		}
		this.PlayGameButtonReleasedSound(0);
		this.mouseDown = false;
		
		if(sendMessageUpwardsFunction!=string.Empty)
		{
			// These two message names also log analytics events before the message is sent.
			if(sendMessageUpwardsFunction=="DeleteAllStats")
			{
				FlurryAnalyticsBinding.LogEvent("DeleteAllStats", false);
				
				GA.API.Design.NewEvent("DeleteAllStats"+Application.loadedLevel);
			}
			if(sendMessageUpwardsFunction=="StartCredits")
			{
				FlurryAnalyticsBinding.LogEvent("CreditsWatched", false);
			}
			
			this.SendMessageUpwards(sendMessageUpwardsFunction, messageOptions);
		}
		
		
		
		// Shows the section named by typeParameters and hides every other MenuSection. In the main
		// menu scene the target scales in from zero after 0.5 s and the others shrink through
		// RemoveMenu. In other scenes the target is placed near the camera and the others are
		// moved aside.
		if(type==MenuButtonType.GotoRoot)
		{
			if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
			{
				this.PlayWhooshLeaveSound(0.2f);
				

			}
			
			
			GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
			foreach (GameObject menu in menuSections)
			{
				if(menu.name==this.typeParameters)
				{
					if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
					{
						menu.transform.position=this.centerPosition;
						menu.transform.localScale=Vector3.one;
						iTween.ScaleFrom(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "delay",0.5f, "easetype",iTween.EaseType.easeOutBack));
						
						this.PlayWhooshEnterSound(0.5f);
						
						this.MakeEdenScaleUpDown(menu);
					}
					else
					{
						// The position follows the camera: x is the camera's x, y is the camera's
						// y minus 1.55, and z is 0. For example, a camera at (4,2,-10) gives
						// (4,0.45,0).
						menu.transform.position=new Vector3(0,0,0) + Camera.main.transform.position.x*Vector3.right + (Camera.main.transform.position.y-1.55f) * Vector3.up;
						
						
						if(menu.name=="PauseSimpleGUI")
						{
							// The pause button goes to 7.5% of the screen width and 90% of its
							// height, 100 units in front of the camera.
							menu.transform.FindChild("PauseMenuButton").position=Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth*0.075f, Camera.main.pixelHeight*0.9f, 100f));
							menu.transform.FindChild("PauseMenuButton").GetComponentInChildren<Renderer>().material.color=new Color(0.5f,0.5f,0.5f,0.5f);
						}
						else if(menu.name=="NagScreen")
						{
							this.PlayWhooshLeaveSound(0.2f);
							
							menu.transform.localPosition=new Vector3(0, 0.5f, 90f);
							menu.transform.localRotation=Quaternion.Euler(new Vector3(0,0,0));
							
							iTween.ScaleFrom(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "delay",0.5f, "easetype",iTween.EaseType.easeOutBack));
							
							this.PlayWhooshEnterSound(0.5f);
						}
					}
				}
				else
				{
					if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
					{
						this.StopMakeEdenScaleUpDown(menu);
						
						this.StartCoroutine(RemoveMenu(menu));
					}
					else
					{
						if(menu.name=="WinGUI")
						{
							
							// WinGUI is animated out unless its local x is already 1000, in which
							// case it is just moved aside.
							if(menu.transform.localPosition.x!=1000)
							{
								this.StartCoroutine(RemoveMenu(menu));
							}
							else
							{
								menu.transform.position=new Vector3(1000,-1000,0);
							}
						}
						else
						{
							menu.transform.position=new Vector3(1000,-1000,0);
						}
						
						
							
						
					}
				}
				// Every level pack not already at -centerPosition is parked at local x 10000.
				foreach (Transform child in menu.transform)
				{
					if(child.CompareTag("LevelPack") && child.transform.localPosition != -centerPosition)
					{
						child.transform.localPosition=new Vector3(10000,0,0);
					}
				}
				// The background switch runs only when a MainMenuBGK exists, and it then reads the
				// LevelPacksGenerator.
				if(FindObjectOfType(typeof(MainMenuBGK))!=null)
				{
					((MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK))).SwitchBackgroundTo(((LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator))).LevelLockedDecoType, 0.5f);
				}
			}
			if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
			{
				// Blocks other buttons for 0.55 s while the transition plays.
				StartCoroutine( this.DisableButtons());
			}
		}
		else if(type==MenuButtonType.GotoLevelSelect) 
		{
			if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
			{
				this.PlayWhooshLeaveSound(0.2f);
			}
			
			GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
			foreach (GameObject menu in menuSections)
			{
				this.StopMakeEdenScaleUpDown(menu);
				
				if(menu.name=="ThemeLevelsMenu")
				{
					// The level menu is brought in only when it is not already at unit scale.
					if(menu.transform.localScale != Vector3.one)
					{
						menu.transform.position=this.centerPosition;
						menu.transform.localScale=Vector3.one;
						iTween.ScaleFrom(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "delay",0.5f, "easetype",iTween.EaseType.easeOutBack));
						this.PlayWhooshEnterSound(0.5f);
					}
					// The first pass over LevelPack children sets three values. packCount counts
					// them, currentPackIndex is the index of the one at world zero, and
					// desiredPackIndex is the index of the one named typeParameters; both indices
					// stay 0 when nothing matches. With Pack0..Pack4, Pack2 on screen and "Pack3"
					// requested, the values are 5, 2 and 3.
					int packCount=0;
					int currentPackIndex=0;
					int desiredPackIndex=0;
					foreach (Transform child in menu.transform)
					{
						if(child.CompareTag("LevelPack"))
						{
							if(child.transform.position==Vector3.zero)
							{
								currentPackIndex=packCount;
							}
							if(child.name==typeParameters)
							{
								desiredPackIndex=packCount;
							}
							packCount++;
						}
					}
					
					// The decoration type is the third comma-separated field of the first entry of
					// the pack whose "Pack"+i name equals typeParameters; it stays Eden when none
					// matches. Enum.Parse throws if that field is not a LevelDecoType name.
					LevelDecoType packDecoType=LevelDecoType.Eden;
					List<List<string>> packsData=((LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator))).LevelPacks;
					for(int i=0; i < packsData.Count; i++)
					{
						if(typeParameters.Equals("Pack"+i))
						{
							packDecoType=(LevelDecoType)Enum.Parse(typeof(LevelDecoType),packsData[i][0].Split(',')[2]);
						}
					}
					
					// The background fades over 0.5 s when the menu's scale is not one at this
					// point, and switches at once otherwise.
					if(menu.transform.localScale != Vector3.one)
					{
						((MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK))).SwitchBackgroundTo(packDecoType, 0.5f);
					}
					else
					{
						((MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK))).SwitchBackgroundTo(packDecoType, 0.0f);
					}
					
					
					
					
					// In the second pass, counter is each pack's index. The requested pack is slid
					// or snapped to the centre, a pack currently at the centre is moved out, and
					// every other pack is parked further right.
					int counter=0;
					string previousPackName=string.Empty;
					string nextPackName=string.Empty;
					foreach (Transform child in menu.transform)
					{
						if(child.CompareTag("LevelPack"))
						{
							if(child.name==typeParameters)
							{
								LevelPacksGenerator packsGenerator=(LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator));
								// Both unlock buttons are hidden and made unclickable whenever a
								// pack is selected.
								packsGenerator.UnlockPack01PackSelect.GetComponent<BoxCollider>().enabled=false;
								foreach(Renderer renderer in packsGenerator.UnlockPack01PackSelect.GetComponentsInChildren<Renderer>())
								{
									renderer.enabled=false;
								}
								packsGenerator.UnlockPack02PackSelect.GetComponent<BoxCollider>().enabled=false;
								foreach(Renderer renderer in packsGenerator.UnlockPack02PackSelect.GetComponentsInChildren<Renderer>())
								{
									renderer.enabled=false;
								}
								
								
								// The off-screen offset is 1500, or 15000 while the menu is not at
								// unit scale.
								float correctPositionMultiplier=1500;
								if(menu.transform.localScale != Vector3.one)
								{
									correctPositionMultiplier=15000;
								}
								
								
								// Going back, the pack starts on the left; otherwise it starts on
								// the right. With current 2 and desired 3, it starts at (1500,0,0)
								// minus (512,-384,0), which is (988,384,0).
								if(desiredPackIndex<currentPackIndex)
								{
									child.localPosition=new Vector3(-correctPositionMultiplier, 0, 0) - centerPosition;
								}
								else
								{
									child.localPosition=new Vector3(correctPositionMultiplier, 0, 0) - centerPosition;
								}
								
								
								// Indices 0 to 3 slide in for index 0, for index 1 when the
								// current pack is 0, and for index 3 when the current pack is 4.
								// All others snap to the centre and punch-scale their NagScreen
								// child, which must exist.
								if(counter==0 || counter==1 || counter==2 || counter==3 )
								{
									if(counter==0 || 
									(currentPackIndex==1 && counter==0) || 
									(currentPackIndex==0 && counter==1) || 
									(currentPackIndex==4 && counter==3))
									{
										iTween.MoveTo(child.gameObject, iTween.Hash("position",-centerPosition, "time",0.5f, "islocal", true));
									}
									else
									{
										child.localPosition=-centerPosition;
										
										iTween.PunchScale(child.FindChild("NagScreen").gameObject, Vector3.one*0.2f, 0.5f);
									}
								}
								// Indices 4 to 6 slide in only for index 4 coming from pack 3, and
								// snap otherwise. An index above 6 matches neither block and stays
								// at its starting offset.
								if(counter==4 || counter==5 || counter==6)
								{
									if(currentPackIndex==3 && counter==4)
									{
										iTween.MoveTo(child.gameObject, iTween.Hash("position",-centerPosition, "time",0.5f, "islocal", true));
									}
									else
									{
										child.localPosition=-centerPosition;
										
										iTween.PunchScale(child.FindChild("NagScreen").gameObject, Vector3.one*0.2f, 0.5f);
									}
								}
								// Previous is shown unless this is the first pack, and Next unless
								// it is the last. The neighbour names are later written into those
								// buttons, so pressing them re-runs this branch for the adjacent
								// pack. For example, index 0 of 5 hides Previous and gives Next
								// "Pack1".
								if(counter>0)
								{
									menu.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled=true;
									menu.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled=true;
									
									previousPackName="Pack"+(counter-1);
								}
								else
								{
									menu.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled=false;
									menu.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled=false;
								}
								
								if(counter<packCount-1)
								{
									menu.transform.FindChild("NextButton").GetComponentInChildren<MeshRenderer>().enabled=true;
									menu.transform.FindChild("NextButton").GetComponent<BoxCollider>().enabled=true;
									
									nextPackName="Pack"+(counter+1);
								}
								else
								{
									menu.transform.FindChild("NextButton").GetComponentInChildren<MeshRenderer>().enabled=false;
									menu.transform.FindChild("NextButton").GetComponent<BoxCollider>().enabled=false;
								}
								
								// DontRequireReceiver keeps this from failing when no parent
								// handles SetCurrentPack.
								SendMessageUpwards("SetCurrentPack","Pack"+counter,SendMessageOptions.DontRequireReceiver);
							}
							else 
							{
								
								
								
								
								
								// A pack within 1 unit of the centre is the one being replaced,
								// and it is moved out.
								if( Vector3.Distance(child.localPosition, -centerPosition) < 1 )
								{
									
									
									float correctPositionMultiplier=1500;
									if(menu.transform.localScale != Vector3.one)
									{
										correctPositionMultiplier=15000;
									}
									
									
									// An outgoing pack slides out only for index 0, for index 1
									// when going to pack 0, or for index 3 when going to pack 4.
									// It slides left when its index is below the desired one and
									// right otherwise; the others jump straight to the left
									// offset.
									if(counter==0 || counter==1 || counter==2 || counter==3)
									{
										if(counter==0 ||
										(counter==1 && desiredPackIndex==0) ||
										(counter==3 && desiredPackIndex==4)
										)
										{
											if(counter<desiredPackIndex)
											{
												iTween.MoveTo(child.gameObject, iTween.Hash("position",new Vector3(-correctPositionMultiplier, 0, 0) - centerPosition, "time",0.5f, "islocal", true));		
											}
											else
											{
												iTween.MoveTo(child.gameObject, iTween.Hash("position",new Vector3(correctPositionMultiplier, 0, 0) - centerPosition, "time",0.5f, "islocal", true));		
											}
										}
										else
										{
											child.localPosition=new Vector3(-correctPositionMultiplier, 0, 0) - centerPosition;
										}
									}
									
									// Among indices 4 to 6, only index 4 going to pack 3 slides;
									// the others jump left.
									if(counter==4 || counter==5 || counter==6)
									{
										if(counter==4 && desiredPackIndex==3)
										{
											if(counter<desiredPackIndex)
											{
												iTween.MoveTo(child.gameObject, iTween.Hash("position",new Vector3(-correctPositionMultiplier, 0, 0) - centerPosition, "time",0.5f, "islocal", true));		
											}
											else
											{
												iTween.MoveTo(child.gameObject, iTween.Hash("position",new Vector3(correctPositionMultiplier, 0, 0) - centerPosition, "time",0.5f, "islocal", true));		
											}
										}
										else
										{
											child.localPosition=new Vector3(-correctPositionMultiplier, 0, 0) - centerPosition;
										}
									}
									
									
									
								}
								else
								{
									
									
									
									float correctPositionMultiplier=1500;
									if(menu.transform.localScale != Vector3.one)
									{
										correctPositionMultiplier=15000;
									}
									
									// Off-screen packs are spaced by their index. Index 2 with
									// offset 1500 gets x 4500-512 = 3988.
									child.localPosition=new Vector3(correctPositionMultiplier*(counter+1), 0, 0) - centerPosition;
									
									
									
									
								}
								
							}
							counter++;
						}
					}
					
					this.StartCoroutine( this.DisableButtons());
					
					// This runs after the loop, so a button with no neighbour receives an empty
					// string.
					menu.transform.FindChild("PreviousButton").GetComponentInChildren<MenuButton>().TypeParameters=previousPackName;
					menu.transform.FindChild("NextButton").GetComponentInChildren<MenuButton>().TypeParameters=nextPackName;
				}
				else
				{
					this.StartCoroutine(RemoveMenu(menu));
				}
			}
		}
		else if(type==MenuButtonType.LoadLevel) 
		{
			// Disables all non-Wall box colliders before the delayed scene load, so no further
			// presses register during the fade.
			DisableColliders();
			this.StartCoroutine(LoadLevel());
		}
		else if(type==MenuButtonType.LoadLevelGotoPack) 
		{
			DisableColliders();
			// The transition colour is set to zero alpha before the fade starts. StatsManager is
			// then flagged for what the next scene should show.
			GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color=new Color(0.5f, 0.5f, 0.5f, 0);
			StatsManager.SetShowLevelMenuPack(true);
			this.StartCoroutine(LoadLevel());
			
		}
		else if(type==MenuButtonType.GotoMenuStore) 
		{
			DisableColliders();
			GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color=new Color(0.5f, 0.5f, 0.5f, 0);
			StatsManager.SetShowMenuStore(true);
			FlurryAnalyticsBinding.LogEvent("UsedGotoMenuStoreButtonIn_"+Application.loadedLevelName, false);
			this.StartCoroutine(LoadLevel());
			
		}
		else if(type==MenuButtonType.AttemptPurchase) 
		{
			// Any other value does nothing.
			if(typeParameters=="Pack01")
			{
				StoreKitManager.instance.AttemptLevelPack01Unlock();
			}
			else if(typeParameters=="Pack02")
			{
				StoreKitManager.instance.AttemptLevelPack02Unlock();
			}
			else if(typeParameters=="Restore")
			{
				StoreKitManager.instance.AttemptPurchaseRestore();
			}

		}
		else if(type==MenuButtonType.LoadNextLevel) 
		{
			GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color=new Color(0/255f, 0/255f, 0/255f, 0);
			
			DisableColliders();
			((GameManager)FindObjectOfType(typeof(GameManager))).LoadLevel(true, true);
			
		}
		else if(type==MenuButtonType.ReloadLevel) 
		{
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams.Add("LevelName", Application.loadedLevelName);
			FlurryAnalyticsBinding.LogEventWithParameters("ReloadLevel", 1, eventParams, false);
			
			GA.API.Design.NewEvent("ReloadLevel_" + Application.loadedLevel);
			
			
			GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color=new Color(0/255f, 0/255f, 0/255f, 0);
			
			DisableColliders();
			// Decrements the stored current level by one before making the same GameManager call
			// that LoadNextLevel makes.
			StatsManager.SetCurrentLevel(StatsManager.GetCurrentLevel()-1);
			((GameManager)FindObjectOfType(typeof(GameManager))).LoadLevel(true, true);
			
		}
		else if(type==MenuButtonType.GoBackToMainMenu) 
		{
			((GameManager)FindObjectOfType(typeof(GameManager))).StartCoroutine(((GameManager)FindObjectOfType(typeof(GameManager))).GoBackToMenu());
		}
		else if(type==MenuButtonType.Quit) 
		{
		}
		else if(type==MenuButtonType.ShowTutorial) 
		{
			// GameObject.Find looks the object up by name, and it must have an AnimatedTexture in
			// its children.
			GameObject.Find(typeParameters).GetComponentInChildren<AnimatedTexture>().StartAnimatedTexture();
		}
		else if(type==MenuButtonType.LoadLevelCinematic)
		{
			if(flurryEventToSend!=string.Empty)
			{
				FlurryAnalyticsBinding.LogEvent(flurryEventToSend, false);
			}
			
			// Hiding the renderers also makes isVisible false, so Update stops polling this
			// button.
			foreach (Renderer renderer in this.GetComponentsInChildren<Renderer>())
			{
				renderer.enabled=false;
			}

			// This button's coroutines are always stopped, but the GameManager's are stopped only
			// when a CutsceneIntro is present.
			StopAllCoroutines();
			
			if(FindObjectOfType(typeof(CutsceneIntro)) != null && FindObjectOfType(typeof(GameManager)) != null)
			{
				((GameManager)FindObjectOfType(typeof(GameManager))).StopAllCoroutines();
			}
			
			
			
			// With no scene name, the current cutscene scene reports its achievement at progress
			// 110 and the GameManager chooses the next level. Otherwise the named scene loads
			// through the transition.
			if(typeParameters==string.Empty)
			{
				if(Application.loadedLevelName=="Cutscene_2")
				{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.purpleCrystal", 110.0f);
				}
				if(Application.loadedLevelName=="Cutscene_4")
				{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.orangeCrystal", 110.0f);
				}
				if(Application.loadedLevelName=="Cutscene_4b")
				{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.yellowCrystal", 110.0f);
				}
				if(Application.loadedLevelName=="Cutscene_5")
				{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.greenCrystal", 110.0f);
				}
				if(Application.loadedLevelName=="Cutscene_Outro")
				{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.blueCrystal", 110.0f);
				}
				
				((GameManager)FindObjectOfType(typeof(GameManager))).LoadLevel(true, false);
			}
			else
			{
				DisableColliders();
				this.StartCoroutine(LoadLevel());
			}
		}
		else if(type==MenuButtonType.GotoRateURL)
		{
			// Works like GotoRoot with the section fixed to MainMenu. Here the input block checks
			// the literal scene name "MainMenu" rather than StatsManager's name.
			GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
			foreach (GameObject menu in menuSections)
			{
				if(menu.name=="MainMenu")
				{
					if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
					{
						menu.transform.position=this.centerPosition;
						menu.transform.localScale=Vector3.one;
						iTween.ScaleFrom(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "delay",0.5f, "easetype",iTween.EaseType.easeOutBack));
						
						this.PlayWhooshEnterSound(0.5f);
						
						this.MakeEdenScaleUpDown(menu);
					}
					else
					{
						menu.transform.position=new Vector3(0,0,0) + Camera.main.transform.position.x*Vector3.right + (Camera.main.transform.position.y-1.55f) * Vector3.up;
						
						
						if(menu.name=="PauseSimpleGUI")
						{
							menu.transform.FindChild("PauseMenuButton").position=Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth*0.075f, Camera.main.pixelHeight*0.9f, 100f));
							menu.transform.FindChild("PauseMenuButton").GetComponentInChildren<Renderer>().material.color=new Color(0.5f,0.5f,0.5f,0.5f);
						}
						else if(menu.name=="NagScreen")
						{
							this.PlayWhooshLeaveSound(0.2f);
							
							menu.transform.localPosition=new Vector3(0, 0.5f, 90f);
							menu.transform.localRotation=Quaternion.Euler(new Vector3(0,0,0));
							
							iTween.ScaleFrom(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "delay",0.5f, "easetype",iTween.EaseType.easeOutBack));
							
							this.PlayWhooshEnterSound(0.5f);
						}
					}
				}
				else
				{
					if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
					{
						this.StopMakeEdenScaleUpDown(menu);
						
						this.StartCoroutine(RemoveMenu(menu));
					}
					else
					{
						if(menu.name=="WinGUI")
						{
							
							if(menu.transform.localPosition.x!=1000)
							{
								this.StartCoroutine(RemoveMenu(menu));
							}
							else
							{
								menu.transform.position=new Vector3(1000,-1000,0);
							}
						}
						else
						{
							menu.transform.position=new Vector3(1000,-1000,0);
						}
						
						
							
						
					}
				}
				foreach (Transform child in menu.transform)
				{
					if(child.CompareTag("LevelPack") && child.transform.localPosition != -centerPosition)
					{
						child.transform.localPosition=new Vector3(10000,0,0);
					}
				}
				if(FindObjectOfType(typeof(MainMenuBGK))!=null)
				{
					((MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK))).SwitchBackgroundTo(((LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator))).LevelLockedDecoType, 0.5f);
				}
			}
			if(Application.loadedLevelName == "MainMenu")
			{
				StartCoroutine( this.DisableButtons());
			}
			
			// The review URL, built with typeParameters as the id, opens only in the iPhone
			// player.
			if(Application.platform==RuntimePlatform.IPhonePlayer)
			{
				Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id="+typeParameters);
			}
		}
		else if(type==MenuButtonType.OpenURL)
		{
			Application.OpenURL(typeParameters);
		}
		else if(type==MenuButtonType.CheckData)
		{
			// typeParameters holds "newGameSection,continueSection". For "A,B", section A is shown
			// for a new game and B otherwise; a value without a comma throws in the second case.
			string[] subMenus=typeParameters.Split(',');
			string correctSubMenu=string.Empty;
			
			if(StatsManager.IsNewGame())
			{
				correctSubMenu=subMenus[0];
			}
			else
			{
				correctSubMenu=subMenus[1];
			}
			
			this.PlayWhooshLeaveSound(0.2f);
			
			GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
			foreach (GameObject menu in menuSections)
			{
				if(menu.name==correctSubMenu)
				{
					if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
					{
						menu.transform.position=this.centerPosition;
						menu.transform.localScale=Vector3.one;
						iTween.ScaleFrom(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "delay",0.5f, "easetype",iTween.EaseType.easeOutBack));
						
						this.PlayWhooshEnterSound(0.5f);
						
						this.MakeEdenScaleUpDown(menu);
					}
					else
					{
						menu.transform.position=Vector3.zero;
					}
				}
				else
				{
					if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
					{
						// Unlike the other branches, hidden sections only scale to zero here and
						// keep their position.
						iTween.ScaleTo(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "easetype",iTween.EaseType.easeInBack));
						
						this.StopMakeEdenScaleUpDown(menu);
					}
					else
					{
						menu.transform.position=new Vector3(10000,-1000,0);
					}
				}
				
				foreach (Transform child in menu.transform)
				{
					if(child.CompareTag("LevelPack") && child.transform.localPosition != -centerPosition)
					{
						child.transform.localPosition=new Vector3(10000,0,0);
					}
				}
			}
			if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
			{
				StartCoroutine( this.DisableButtons());
			}
		}
		
		// This applies after every branch, including those that started a scene load.
		if(pause)
		{
			Screen.sleepTimeout=SleepTimeout.SystemSetting;
			Time.timeScale=0;
			
			StatsManager.SetGamePausedInPrefs(true);
		}
		else
		{
			Screen.sleepTimeout=SleepTimeout.NeverSleep;
			Time.timeScale=1;
			
			StatsManager.SetGamePausedInPrefs(false);
		}
		
	}
	
	/// <summary>
	/// In ThemeMenu, while Level026 is locked, ButtonThemeEden pulses endlessly between 1.1 times
	/// its scale and its scale.
	/// </summary>
	private void MakeEdenScaleUpDown(GameObject menu)
	{
		if(menu.name=="ThemeMenu" && StatsManager.IsLevelLocked("Level026")==true)
		{
			iTween.ScaleFrom(menu.transform.FindChild("ButtonThemeEden").gameObject, iTween.Hash("scale",menu.transform.FindChild("ButtonThemeEden").localScale*1.1f,"time",0.4f, "easetype",iTween.EaseType.easeInOutSine, "looptype",iTween.LoopType.pingPong));	
		}
	}
	
	/// <summary>
	/// Stops that pulse and resets the scale to one, so the next MakeEdenScaleUpDown starts from
	/// unit scale.
	/// </summary>
	private void StopMakeEdenScaleUpDown(GameObject menu)
	{
		if(menu.name=="ThemeMenu")
		{
			iTween.Stop(menu.transform.FindChild("ButtonThemeEden").gameObject);
			menu.transform.FindChild("ButtonThemeEden").localScale=Vector3.one;
		}
	}
	
	/// <summary>
	/// The wait equals the 0.4 s shrink, so the section is parked at (10000,10000,0) only after it
	/// has vanished.
	/// </summary>
	private IEnumerator RemoveMenu(GameObject menu)
	{
		iTween.ScaleTo(menu, iTween.Hash("scale",Vector3.zero,"time",0.4f, "easetype",iTween.EaseType.easeInBack));
		yield return new WaitForSeconds(0.4f);
		menu.transform.position=new Vector3(10000,10000,0);
	}
	
	/// <summary>
	/// Disables every box collider in the scene except those tagged Wall, and nothing here
	/// re-enables them.
	/// </summary>
	private static void DisableColliders()
	{
		BoxCollider[] allObjects = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
		foreach (BoxCollider col in allObjects)
		{
			if( !col.CompareTag("Wall") )
			{
				col.enabled=false;
			}
		}
	}
	
	/// <summary>
	/// Only colliders that were enabled are recorded, so ones already off stay off. After 0.55 s,
	/// longer than the 0.5 s pack slides, they are re-enabled, skipping any destroyed in between.
	/// </summary>
	private IEnumerator DisableButtons()
	{
		BoxCollider[] allObjects = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
		List<BoxCollider> disabledColliders=new List<BoxCollider>();
		
		foreach (BoxCollider col in allObjects)
		{
			if( !col.CompareTag("Wall") && col.enabled==true)
			{
				col.enabled=false;
				disabledColliders.Add(col);
			}
		}
		
		yield return new WaitForSeconds(0.55f);
		
		foreach (BoxCollider col in disabledColliders)
		{
			if(col!=null)
			{
				col.enabled=true;
			}
		}
	}

	/// <summary>
	/// mouseDown is set before the lock check, so a locked button records the press but does not
	/// darken.
	/// </summary>
	public void OnMouseDownTouch()
	{
		this.mouseDown=true;
		if(this.locked) 
		{
			return;
		}
		
		GetComponentInChildren<MeshRenderer>().material.color=new Color(0.25f,0.25f,0.25f,1);
		
		foreach (TextMesh textMesh in this.GetComponentsInChildren<TextMesh>())
		{
			textMesh.renderer.material.color = new Color(originalTextColor.r/2, originalTextColor.g/2, originalTextColor.b/2, 1);
		}
	}
	
	/// <summary>
	/// Saves the level number, waits for the end of the frame, then shows the transition texture
	/// and fades its alpha from 0 to 1 over 1 s. It unloads unused assets, and after 2.1 s more
	/// loads the scene named by typeParameters.
	/// </summary>
	private IEnumerator LoadLevel()
	{
		StatsManager.SetCurrentLevel(levelNumber);
		
		yield return new WaitForEndOfFrame();
		
		GameObject.FindGameObjectWithTag("TransitionTexture").collider.enabled=true;
		GameObject.FindGameObjectWithTag("TransitionTexture").renderer.enabled=true;
		GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color=new Color(0.5f, 0.5f, 0.5f, 0);
		iTween.FadeTo(GameObject.FindGameObjectWithTag("TransitionTexture"), 1, 1);
		
		Resources.UnloadUnusedAssets();
		
		yield return new WaitForSeconds(2.1f);
		
		Application.LoadLevel(typeParameters);
		
		
	}
	
	/// <summary>
	/// On Android and iPhone each touch is checked; elsewhere mouse button 0 is used. A press runs
	/// OnMouseDownTouch only when the ray hits this object, and a release calls OnMouseUpTouch only
	/// when it hits this object.
	/// </summary>
	private void DetectTouch()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			foreach(var touch in Input.touches)
			{
				//Récupération de la position de touché pour le raycast
				if(touch.phase == TouchPhase.Ended)
				{
					{
						Ray ray = theCamera.ScreenPointToRay(touch.position);
						RaycastHit hit;
						if(Physics.Raycast(ray, out hit, Mathf.Infinity))
						{
							if(hit.collider.gameObject == this.gameObject)
							{
								this.OnMouseUpTouch();
							}
						}
						// Any release clears the press and restores colours, so pressing this
						// button and releasing elsewhere cancels it.
						this.mouseDown = false;
						if(!this.locked)
						{
							GetComponentInChildren<MeshRenderer>().material.color=originalColor;
							
							foreach (TextMesh textMesh in this.GetComponentsInChildren<TextMesh>())
							{
								textMesh.renderer.material.color = originalTextColor;
							}
						}
					}
						
				}
				else if(touch.phase == TouchPhase.Began)
				{
					{
						Ray ray = theCamera.ScreenPointToRay(touch.position);
						RaycastHit hit;
						if(Physics.Raycast(ray, out hit, Mathf.Infinity))
						{
							if(hit.collider.gameObject == this.gameObject)
							{
								this.OnMouseDownTouch();
							}
						}
					}
					
				}
			}
		}
		else
		{
			// Up is checked before down, so in a frame where both report true, the press is
			// ignored.
			if (Input.GetMouseButtonUp(0))
            {
				{
	                //För att få en ray från kameran och ett klick
	                Ray ray = theCamera.ScreenPointToRay (Input.mousePosition);
	                RaycastHit hit;
	                if (Physics.Raycast (ray, out hit, Mathf.Infinity))
	                {
						if(hit.collider.gameObject == this.gameObject)
						{
		                    this.OnMouseUpTouch();
						}
	                }
					this.mouseDown = false;
					
					if(!this.locked)
					{
						GetComponentInChildren<MeshRenderer>().material.color=originalColor;
						foreach (TextMesh textMesh in this.GetComponentsInChildren<TextMesh>())
						{
							textMesh.renderer.material.color = originalTextColor;
						}
					}
				}
	            
			}
			else if (Input.GetMouseButtonDown(0))
            {
				{
	                //För att få en ray från kameran och ett klick
	                Ray ray = theCamera.ScreenPointToRay (Input.mousePosition);
	                RaycastHit hit;
	                if (Physics.Raycast (ray, out hit, Mathf.Infinity))
	                {
						if(hit.collider.gameObject == this.gameObject)
						{
		                    this.OnMouseDownTouch();
						}
	                }
				}
	            
			}
		}
	}
	
	/// <summary>
	/// Plays only when PlayerPrefs "SoundON" is 1 (the default) and a clip is assigned. The clip
	/// plays through the given source after the delay, at the AudioManager volume.
	/// </summary>
	public void PlayGameButtonReleasedSound(float delay)
	{
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && buttonReleaseSound != null)
		{
			iTween.Stab(this.gameObject, iTween.Hash("audiosource", myAudio, "audioclip", buttonReleaseSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonReleaseSoundVolume));
		}
	}
	
	/// <summary>
	/// Uses the same source as the leave whoosh, with the enter volume.
	/// </summary>
	public void PlayWhooshEnterSound(float delay)
	{
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && whooshEnterSound != null)
		{
			iTween.Stab(this.gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshEnterSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshEnterVolume));
		}
	}
	
	/// <summary>
	/// Uses the shared whoosh source with the exit volume; callers give it a 0.2 s delay before the
	/// 0.5 s enter sound.
	/// </summary>
	public void PlayWhooshLeaveSound(float delay)
	{
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && whooshLeaveSound != null)
		{
			iTween.Stab(this.gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshLeaveSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshExitVolume));
		}
	}
}
