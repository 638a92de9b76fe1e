using UnityEngine;

public class ToggleButton : MonoBehaviour
{
	//the bool key name
	[SerializeField]
	private string boolKeyValue = string.Empty;

	//the toggle on texture
	[SerializeField]
	private Texture2D toggleOnTexture;
	
	//the toggle off texture
	[SerializeField]
	private Texture2D toggleOffTexture;
	
	//the sound on button release
	[SerializeField]
	private AudioClip buttonReleaseSound;

	//the currently active bool value
	private bool currentValue;
	
	//the object 's camera for raycast
	private Camera theCamera;
	
	public void Start()
	{
		//get saved value else set it as on
		if(boolKeyValue != string.Empty)
		{
			// A missing key defaults to 1, so music and sound start on for a new player.
			currentValue = PlayerPrefs.GetInt(boolKeyValue, 1) == 1;
		}
		else
		{
			currentValue = true;
		}
		//change texture
		ChangeTexture();
		
		return;
	}
	
	public void Update()
	{
		DetectTouch();
		
		return;
	}
	
	public void OnMouseUpTouch()
	{
		currentValue = !currentValue;
		
		ChangeTexture();
		
		if(boolKeyValue != string.Empty)
		{
			//save playerPrefs
			PlayerPrefs.SetInt(boolKeyValue, currentValue ? 1 : 0);

			//case music
			if(boolKeyValue == "MusicON")
			{
				//play sound on button release
				PlayGameButtonReleasedSound(0.0f);
			
				// The release sound plays before the music change and is still gated by the
				// separate SoundON setting.
				if(!currentValue)
				{
					FlurryAnalyticsBinding.LogEvent("SetMusicOff", false);
					MusicManager.StopMusic();
				}
				else
				{
					FlurryAnalyticsBinding.LogEvent("SetMusicON", false);
					MusicManager.PlayMusic(MusicManager.Instance.currentMusicType);
				}
			}
		
			//case sound
			if(boolKeyValue == "SoundON")
			{
				// Turning sound off plays no click, so the mute takes effect at once.
				if(!currentValue)
				{ 
					FlurryAnalyticsBinding.LogEvent("SetSoundOff", false);
				}
				else
				{
					// Played directly instead of through PlayGameButtonReleasedSound, because here
					// SoundON has just been saved as on and the feedback confirms it.
					iTween.Stab(this.gameObject, iTween.Hash("audioclip",buttonReleaseSound, "volume", AudioManager.Instance.GUIButtonReleaseSoundVolume));
					FlurryAnalyticsBinding.LogEvent("SetSoundON", false);
				}
			}
		}
	
		return;
	}

	private void ChangeTexture()
	{
		//change texture
		if(currentValue)
		{
			if(toggleOnTexture)
				this.renderer.material.mainTexture = toggleOnTexture;
		}		
		//else off texture
		else
		{
			if(toggleOffTexture)
				this.renderer.material.mainTexture = toggleOffTexture;
		}
		
		return;
	}

	public void OnMouseDownTouch()
	{
		// Darkens the button while pressed; a release resets it to gray.
		GetComponentInChildren<MeshRenderer>().material.color = new Color(0.25f, 0.25f, 0.25f,1.0f);

		return;
	}
	
	private void DetectTouch()
	{
		//check whether this is mobile platform
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			//for every touch in the screen
			foreach(Touch theTouch in Input.touches)
			{
				//for the ended touch only
				if(theTouch.phase == TouchPhase.Ended)
				{	
					//set the raycast from the touch
					theCamera = Camera.main;
					Ray theRay = theCamera.ScreenPointToRay(theTouch.position);
					RaycastHit raycastOutput;
				
					//if detect this gameobject touch
					if(Physics.Raycast(theRay, out raycastOutput, Mathf.Infinity))
					{	
						// Only the nearest collider hit counts, so an object in front of this
						// button blocks the toggle.
						if(raycastOutput.collider.gameObject == this.gameObject)
						{
							OnMouseUpTouch();
						}	
					}
					//change button state anyway
					GetComponentInChildren<MeshRenderer>().material.color = Color.gray;

				
				}
				//find any touch began
				else if(theTouch.phase == TouchPhase.Began)
				{
					//set the raycast from the touch
					theCamera = Camera.main;
					Ray theRay = theCamera.ScreenPointToRay(theTouch.position);
					RaycastHit raycastOutput;
				
					//if detect this gameobject touch
					if(Physics.Raycast(theRay, out raycastOutput, Mathf.Infinity))
					{	
						if(raycastOutput.collider.gameObject == this.gameObject)
						{
							OnMouseDownTouch();
						}	
					}						
				}
			}//end foreach
		}
		//for any other platform
		else
		{
			//if left mouse button up
		 	if(Input.GetMouseButtonUp(0))
			{	
				//set the raycast from the mouse position
				theCamera = Camera.main;
				Ray theRay = theCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit raycastOutput;
				
				//if detect this gameobject touch
				if(Physics.Raycast(theRay, out raycastOutput, Mathf.Infinity))
				{	
					if(raycastOutput.collider.gameObject == this.gameObject)
					{
						OnMouseUpTouch();
					}
				}				
				// As in the touch path, the tint is reset on any release.
				GetComponentInChildren<MeshRenderer>().material.color = Color.gray;
			}
			//if left mouse button down
		 	else if(Input.GetMouseButtonDown(0))
			{	
				//set the raycast from the mouse position
				theCamera = Camera.main;
				Ray theRay = theCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit raycastOutput;
				
				//if detect this gameobject touch
				if(Physics.Raycast(theRay, out raycastOutput, Mathf.Infinity))
				{	
					if(raycastOutput.collider.gameObject == this.gameObject)
					{
						OnMouseDownTouch();
					}	
				}				
			}
		}
		
		return;
	}
	
	
	//plays the button release sound
	public void PlayGameButtonReleasedSound(float delay)
	{
		//play sound if not muted
		if(PlayerPrefs.GetInt("SoundON", 1) == 1)
			iTween.Stab(this.gameObject, iTween.Hash("audioclip",buttonReleaseSound, "delay",delay, "volume", AudioManager.Instance.GUIButtonReleaseSoundVolume));
		
		return;
	}
}
