/*
 * Gives mesh buttons their own hit testing. Each frame, a visible button raycasts from the main
 * camera on mouse or touch press and release. It tints itself while pressed and calls
 * OnExecuteMouseButtonUp only when both the press and the release land on its collider. Awake
 * caches the child renderer, the text meshes with their original colors, and an AudioSource for
 * the release sound. Start records the base color, calls the subclass hook OnButtonInitialize and
 * applies lockedOnStart. Subclasses override both virtual hooks and call base so the sound and
 * text colors still run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralButton : MonoBehaviour
{
	[SerializeField]
	private bool disableButton = false;
	[SerializeField]
	private Color colorTintPressed 			= new Color(0.25f, 0.25f, 0.25f, 1);
	[SerializeField]
	private Color colorTintLocked 			= new Color(0.25f, 0.25f, 0.25f, 1);
	
	/// <summary>
	/// Stays gray until Start reads the renderer's real color; unlocking and releasing restore this
	/// value.
	/// </summary>
	private Color originalColor				= Color.gray;
	private List<Color> originalTextColors	= new List<Color>();
	
	[SerializeField]
	private bool lockedOnStart 				= false;
	[SerializeField]
	private bool pauseGame 					= false;
	
	[SerializeField]
	private AudioClip buttonReleaseSound;
	
	private bool locked 					= false;
	private bool mouseDown 					= false;
	
	private AudioSource myAudio;
	private Renderer myRenderer;
	private TextMesh[] myTextMeshes;
	private Camera myCamera;
	
	/// <summary>
	/// Locking tints the renderer and halves each text color's RGB at full alpha, e.g. (0.8, 0.6,
	/// 0.4) becomes (0.4, 0.3, 0.2, 1). It also disables the component so Update stops detecting
	/// input. Unlocking restores the saved colors.
	/// </summary>
	public bool Locked
	{
		set 
		{
			if(disableButton)
				return;
				
			locked = value;
			
			if(!myRenderer)
				myRenderer = GetComponentInChildren<Renderer>();
			
			if(locked){
				
				myRenderer.material.color = colorTintLocked;
				if(myTextMeshes != null)
					for(int i = 0; i < myTextMeshes.Length; i++)
						myTextMeshes[i].renderer.material.color = new Color(originalTextColors[i].r / 2, originalTextColors[i].g / 2, originalTextColors[i].b / 2, 1);
						
				enabled = false;
			}
			else
			{
				myRenderer.material.color = originalColor;
				if(myTextMeshes != null)
					for(int i = 0; i < myTextMeshes.Length; i++)
						myTextMeshes[i].renderer.material.color = originalTextColors[i];
				
				enabled = true;
			}
		}
		get { return disableButton || locked; }
	}
	
	public AudioClip ButtonReleaseSound
	{
		get { return buttonReleaseSound; }
	}

	public Color OriginalColor
	{
		set { originalColor = value; }
		get { return originalColor; }
	}
	
	public List<Color> OriginalTextColor
	{
		set { originalTextColors = value; }
		get { return originalTextColors; }
	}
	
	public void Awake()
	{
		if(disableButton)
			return;
		
		myRenderer = GetComponentInChildren<MeshRenderer>();
		// Text colors are stored in child order, so index i of originalTextColors matches
		// myTextMeshes[i].
		myTextMeshes = GetComponentsInChildren<TextMesh>();
		
		for(int i = 0; i < myTextMeshes.Length; i++)
			originalTextColors.Add(myTextMeshes[i].renderer.material.color);
		
		if(buttonReleaseSound != null)
			myAudio = gameObject.AddComponent<AudioSource>();
	}
	 
	public void Start()
	{
		if(disableButton)
			return;
		
		// If mesh renderer is not found, exit.
		MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
		
		// Without a MeshRenderer, Start stops here, so OnButtonInitialize never runs and myCamera
		// stays unset.
		if(!meshRenderer)
		{
			return;
		}
		
		// Materials without a _Color property take their base color from _GrayColor instead.
		if(meshRenderer.material.HasProperty("_Color"))
		{
			originalColor = meshRenderer.material.color;
		}
		else
		{
			originalColor = meshRenderer.material.GetColor("_GrayColor");
		}

		myCamera = Camera.main;
		OnButtonInitialize();
		
		// Applied after OnButtonInitialize, so subclass setup runs on an unlocked button.
		if(myRenderer)
			Locked = lockedOnStart;
	}
	
	public void Update()
	{
		// Only buttons whose renderer a camera currently sees are tested, so sections moved
		// off-screen ignore input.
		if(myRenderer && myRenderer.isVisible)
			DetectTouch();
	}
	
	public void OnMouseUpTouch()
	{
		// Needs a press on this button first; every release clears mouseDown, on or off the button.
		if(locked || !mouseDown)
			return;
		
		OnExecuteMouseButtonUp();
 
		// Every action sets the time scale. A pauseGame button stops time at 0 and lets the screen
		// sleep per the system setting; any other button resumes at 1 and keeps the screen awake.
		if( pauseGame ) {
			Screen.sleepTimeout=SleepTimeout.SystemSetting;
			Time.timeScale = 0;	
			StatsManager.SetGamePausedInPrefs(true);
		}else {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Time.timeScale = 1;
			StatsManager.SetGamePausedInPrefs(false);
		}
	}
	
	public void OnMouseDownTouch()
	{
		// mouseDown is set even when locked, but the locked check in OnMouseUpTouch still blocks
		// the action.
		mouseDown = true;
		
		if(locked)
			return;
		
		MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
		
		meshRenderer.material.color = colorTintPressed;
		
		for(int i = 0; i < myTextMeshes.Length; i++)
			myTextMeshes[i].renderer.material.color = new Color(originalTextColors[i].r / 2, originalTextColors[i].g / 2, originalTextColors[i].b / 2, 1);
	}
	
	protected virtual void OnButtonInitialize() { }
	
	protected virtual void OnExecuteMouseButtonUp() 
	{
		// Plays the release sound at once and restores the text colors; the mesh color is restored
		// by the release handlers.
		PlayGameButtonReleasedSound(0f);
		
		for(int i = 0; i < myTextMeshes.Length; i++)
			myTextMeshes[i].renderer.material.color = originalTextColors[i];
	}
	
	protected void PlayGameButtonReleasedSound(float delay)
	{
		if(PlayerPrefs.GetInt("SoundON", 1) == 1 && buttonReleaseSound != null) 
		{ 
			// Clip and volume are set only on the first play. Without an AudioManager, the volume
			// falls back to 1.
			if(myAudio.clip == null)
			{
				myAudio.clip = buttonReleaseSound;
				myAudio.volume = AudioManager.Instance ? AudioManager.Instance.GUIButtonReleaseSoundVolume : 1;
			}
			
			// Play takes the delay in samples at 44.1 kHz, so 0.5 s becomes 22050.
			myAudio.Play((ulong)(delay * 44100));
		}
	}
	
	private void DetectTouch()
	{
		if(disableButton)
			return;
		
		// iPhone and Android read Input.touches; every other platform uses the left mouse button.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			HandleTouches();
		}
		else {
			HandleMouse();
		}
	}
	
	private void HandleMouse()
	{
		// On Release
		if(Input.GetMouseButtonUp( 0 ))
		{
			Ray ray = myCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, Mathf.Infinity))
				if(hit.collider.gameObject == gameObject)
					OnMouseUpTouch();
			// Cleared on any release, after OnMouseUpTouch has checked it.
			mouseDown = false;
			
			if(!locked)
			{
				MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
				meshRenderer.material.color = originalColor;
					
				for(int i = 0; i < myTextMeshes.Length; i++)
					myTextMeshes[i].renderer.material.color = originalTextColors[i];
			}
		}
		// On press
		else if(Input.GetMouseButtonDown( 0 ))
		{
			Ray ray = myCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, Mathf.Infinity))
				if(hit.collider.gameObject == gameObject)
					OnMouseDownTouch();
		}
	}
	
	private void HandleTouches()
	{
		// Each touch is handled on its own, so any finger's release clears a press begun by
		// another finger.
		foreach( Touch theTouch in Input.touches )
		{
			// On Release
			if(theTouch.phase == TouchPhase.Ended)
			{	
				Ray ray = myCamera.ScreenPointToRay(theTouch.position);
				RaycastHit hit;
				
				if(Physics.Raycast(ray, out hit, Mathf.Infinity))
					if(hit.collider.gameObject == gameObject)
						OnMouseUpTouch();
				mouseDown = false;
				
				if(!locked)
				{
					
				
					MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
					meshRenderer.material.color = originalColor;
					
					for(int i = 0; i < myTextMeshes.Length; i++)
						myTextMeshes[i].renderer.material.color = originalTextColors[i];
				}
			}
			// On press
			else if(theTouch.phase == TouchPhase.Began)
			{
				Ray ray = myCamera.ScreenPointToRay(theTouch.position);
				RaycastHit hit;
					
				if(Physics.Raycast(ray, out hit, Mathf.Infinity))
					if(hit.collider.gameObject == gameObject)
						OnMouseDownTouch();
			}
		}
	}
}
