/*
 * Implements one numbered gallery button that watches, through main-camera raycasts each frame,
 * for a press and release on its own collider. A completed press on an unlocked button sends
 * GotoImage with its number up the hierarchy. It then centres and grows in the section named
 * GalleryGUI, and shrinks and parks every other section tagged MenuSection. Meanwhile non-Wall box
 * colliders are switched off briefly so no second press lands mid-transition. Locking swaps the
 * face texture and hides the number labels.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class GalleryButton : MonoBehaviour
{
	[SerializeField]
	private int buttonNumber;
	
	[SerializeField]
	private Texture2D lockedTexture;
	
	[SerializeField]
	private Texture2D normalTexture;
	
	[SerializeField]
	private AudioClip buttonReleaseSound;
    [SerializeField]
    private AudioClip whooshEnterSound;
    [SerializeField]
    private AudioClip whooshLeaveSound;
	
	private bool locked;
	
	/// <summary>
	/// Position the GalleryGUI section is moved to when a button opens an image.
	/// </summary>
	Vector3 centerPosition = new Vector3(512.0f, -384.0f, 0.0f);
	
	private Camera theCamera;
	
	private Renderer myRenderer;

    /// <summary>
    /// Set by a press on this button; every release clears it, on or off the button.
    /// </summary>
    private bool mouseDown;
	/// <summary>
	/// Defaults only; Start overwrites both with the materials' real colours, which releases
	/// restore after a press.
	/// </summary>
	private Color originalColor = Color.gray, originalTextColor = Color.black;
	
	private AudioSource myAudio;
	private AudioSource myOtherAudio;
	
	public int ButtonNumber{
		get{return buttonNumber;}
		set{buttonNumber = value;}
	}
	
	public Color OriginalTextColor{
		get{return originalTextColor;}
		set{originalTextColor = value;}
	}
	
	/// <summary>
	/// Looks the renderer up itself rather than using myRenderer, so it also works from Awake
	/// before Start caches it; locking shows lockedTexture and hides every TextMesh label,
	/// unlocking reverses both.
	/// </summary>
	public bool Locked{
		get{return locked;}
		set{
			locked = value;
			if(locked){
				GetComponentInChildren<MeshRenderer>().material.mainTexture = lockedTexture;
				foreach(TextMesh text in GetComponentsInChildren<TextMesh>()){
					text.renderer.enabled = false;
				}
			}else{
				GetComponentInChildren<MeshRenderer>().material.mainTexture = normalTexture;
				foreach(TextMesh text in GetComponentsInChildren<TextMesh>()){
					text.renderer.enabled = true;
				}	
			}
		}
	}
	
	public void Awake()
	{
		myAudio = gameObject.AddComponent<AudioSource>();
        myOtherAudio = gameObject.AddComponent<AudioSource>();
		//Just to trigger init
		Locked = locked;
	}
	
	/// <summary>
	/// Writes the 1-based label, so button 0 shows "1" and button 40 shows "41"; with several
	/// TextMesh children, originalTextColor ends as the last one's colour.
	/// </summary>
	public void Start ()
	{
		originalColor = GetComponentInChildren<MeshRenderer>().material.color;
		theCamera = Camera.main;
		
		myRenderer = GetComponentInChildren<MeshRenderer>();
		
		foreach(TextMesh text in GetComponentsInChildren<TextMesh>()){
			originalTextColor = text.renderer.material.color;
			text.text = string.Empty + (buttonNumber + 1);
		}
	}
	
	public void Update ()
	{
		if(myRenderer.isVisible)
		{
			DetectTouch();	
		}
	}
	
	/// <summary>
	/// Acts only if unlocked and the press began on this button; DetectTouch calls it when a
	/// release ray hits this collider, then clears mouseDown either way.
	/// </summary>
	public void OnMouseUpTouch()
	{
		if(!locked && mouseDown)
		{
            PlayGameButtonReleasedSound(0.0f);
			mouseDown = false;
			// With GalleryMenuGUI as a parent this reaches its GotoImage; with no receiver nothing
			// happens.
			this.SendMessageUpwards("GotoImage",buttonNumber, SendMessageOptions.DontRequireReceiver);

            PlayWhooshLeaveSound(0.2f);
			
			// Timeline: click at 0 s, leave whoosh at 0.2 s, other sections shrink over 0.4 s,
			// gallery grows in from 0.5 s to 0.9 s with the enter whoosh at 0.5 s.
			GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
			
			foreach(GameObject menu in menuSections){
				if(menu.name == "GalleryGUI"){
                    menu.transform.position = centerPosition;
                    // Reset first because RemoveMenu leaves a parked section at zero scale, and
                    // ScaleFrom animates from zero back to the current scale.
                    menu.transform.localScale = Vector3.one;
                    iTween.ScaleFrom(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
                    PlayWhooshEnterSound(0.5f);
                    MakeEdenScaleUpDown(menu); 
				}else{
                    StopMakeEdenScaleUpDown(menu);
					StartCoroutine(RemoveMenu(menu));
				}
			}
			StartCoroutine(DisableButtons());
		}
	}

    /// <summary>
    /// Pulses ThemeMenu's ButtonThemeEden child between 110% of its scale and its scale,
    /// ping-ponging endlessly, while Level026 is locked.
    /// </summary>
    private void MakeEdenScaleUpDown(GameObject menu)
    {
        if (menu.name == "ThemeMenu" && StatsManager.IsLevelLocked ("Level026")) {
            iTween.ScaleFrom (menu.transform.FindChild ("ButtonThemeEden").gameObject, iTween.Hash ("scale", menu.transform.FindChild ("ButtonThemeEden").localScale * 1.10f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
        }
    }
    /// <summary>
    /// Stops that pulse and resets the child's scale to one, so a leaving ThemeMenu keeps no tween
    /// running.
    /// </summary>
    private void StopMakeEdenScaleUpDown(GameObject menu)
    {
        if (menu.name == "ThemeMenu") {
            iTween.Stop (menu.transform.FindChild ("ButtonThemeEden").gameObject);
            menu.transform.FindChild ("ButtonThemeEden").localScale = Vector3.one;
        }
    }
	
	/// <summary>
	/// Shrinks the section over 0.4 s, then moves it far off once the tween has finished.
	/// </summary>
	private IEnumerator RemoveMenu(GameObject menu){
        iTween.ScaleTo(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.4f);
		menu.transform.position = new Vector3(10000, 10000, 0);
	}
	
	private static void DisableColliders(){
		BoxCollider[] cols = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
		foreach(BoxCollider col in cols){
			if(!col.CompareTag("Wall")) col.enabled = false;
		}
	}
	
	/// <summary>
	/// Remembers only colliders it switched off, so ones already off stay off when the rest return
	/// after 0.55 s; ones destroyed meanwhile are skipped.
	/// </summary>
	private IEnumerator DisableButtons(){
		BoxCollider[] cols = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
		System.Collections.Generic.List<BoxCollider> newcols = new System.Collections.Generic.List<BoxCollider>();
		foreach(BoxCollider col in cols){
			if(!col.CompareTag("Wall") && col.enabled){
				col.enabled = false;
				newcols.Add(col);	
			}
		}
		yield return new WaitForSeconds(0.55f);
		foreach(BoxCollider col in newcols){
			if(col != null) col.enabled = true;
		}
	}

    /// <summary>
    /// mouseDown is set even when locked, but OnMouseUpTouch ignores locked buttons; text dims to
    /// half per channel, e.g. (1, 0.8, 0.6) becomes (0.5, 0.4, 0.3).
    /// </summary>
    public void OnMouseDownTouch()
    {
        mouseDown = true;
        if (!locked)
        {
            GetComponentInChildren<MeshRenderer>().material.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
            foreach (TextMesh text in GetComponentsInChildren<TextMesh>())
            {
                text.renderer.material.color = new Color(originalTextColor.r / 2, originalTextColor.g / 2, originalTextColor.b / 2, 1.0f);
            }
        }
    }
	
	/// <summary>
	/// Touch platforms handle each touch ending or beginning this frame, others mouse button 0; a
	/// ray counts only if its nearest hit is this collider. On any release, hit or not, every
	/// button clears mouseDown and restores its colours, so sliding off a pressed button cancels
	/// it.
	/// </summary>
	private void DetectTouch(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			foreach(Touch touch in Input.touches){
                if (touch.phase == TouchPhase.Ended)
                {
					Ray ray = theCamera.ScreenPointToRay(touch.position);
					RaycastHit hitInfo;
					if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity) && hitInfo.collider.gameObject == gameObject){
						OnMouseUpTouch();
					}
					mouseDown = false;
                    if (!locked)
                    {
                        GetComponentInChildren<MeshRenderer>().material.color = originalColor;
                        foreach (TextMesh text in GetComponentsInChildren<TextMesh>())
                        {
                            text.renderer.material.color = originalTextColor;
                        }
                    }
                }else if(touch.phase == TouchPhase.Began){
					Ray ray = theCamera.ScreenPointToRay(touch.position);
					RaycastHit hitInfo;
					if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity) && hitInfo.collider.gameObject == gameObject){
						OnMouseDownTouch();
					}
				}
			}
		}else{
			if(Input.GetMouseButtonUp(0)){
				Ray ray = theCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity) && hitInfo.collider.gameObject == gameObject){
					OnMouseUpTouch();					
				}
				mouseDown = false;
                if (!locked)
                {
                    GetComponentInChildren<MeshRenderer>().material.color = originalColor;
                    foreach (TextMesh text in GetComponentsInChildren<TextMesh>())
                    {
                        text.renderer.material.color = originalTextColor;
                    }
                }
			}else if(Input.GetMouseButtonDown(0)){
				Ray ray = theCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity) && hitInfo.collider.gameObject == gameObject){
					OnMouseDownTouch();
				}
			}	
		}
	}
	
	/// <summary>
	/// Each sound method plays only if SoundON is 1 (the default when unset) and a clip is
	/// assigned; iTween.Stab plays it on the given source after the delay at the AudioManager
	/// volume.
	/// </summary>
	public void PlayGameButtonReleasedSound(float delay){
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && buttonReleaseSound != null)
        {
            iTween.Stab(gameObject, iTween.Hash("audiosource", myAudio, "audioclip", buttonReleaseSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonReleaseSoundVolume));
        }
	}

    public void PlayWhooshEnterSound(float delay)
    {
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && whooshEnterSound != null)
        {
            iTween.Stab(gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshEnterSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshEnterVolume));
        }
    }

    public void PlayWhooshLeaveSound(float delay)
    {
        if (PlayerPrefs.GetInt("SoundON", 1) == 1 && whooshLeaveSound != null)
        {
            iTween.Stab(gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshLeaveSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshExitVolume));
        }
    }
}
