/*
 * Drives a floor button that is pressed by objects tagged Player, by Rocks, and by Enemies allowed
 * to activate buttons. Pressing or releasing sends Activate or Deactivate by SendMessage to each
 * linked object, as pressedMeansActivate chooses, and moves the button model, spawns a knob at
 * each target and plays sounds on three AudioSources. The button type decides how it releases:
 * PressConstant when the presser leaves, PressTimer after pressTimer seconds while a countdown
 * graphic runs, and PressToggle on every entry. PressOnce stays pressed. Starting a timer loop
 * sound stops the one any button started before it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameButton : MonoBehaviour {
	
	#region Fields
	
	/// <summary>
	/// Timer AudioSource of the button whose timer loop sound started last; a new timer stops that
	/// button's loop coroutine and sound before taking over.
	/// </summary>
	static public AudioSource CurrentPlayingTimer;
    static public int NumberOfGameButtonSounds = 0;
	[SerializeField]
	private ButtonType buttonType = ButtonType.PressOnce;
	[SerializeField]
	private bool pressedMeansActivate = true;
	[SerializeField]
	private float pressTimer = 0;
	[SerializeField]
	private GameObject[] objectsToActivate;
	[SerializeField]
	private GameObject buttonKnobPrefab;
	[SerializeField]
	private GameObject timerPrefab;
	[SerializeField]
	private PlayerArea area;
	[SerializeField]
	private bool drawGizmoConnections = true;
	[SerializeField]
	private AudioClip buttonPressedSound;
	[SerializeField]
	private AudioClip buttonReleasedSound;
	[SerializeField]
	private AudioClip buttonTimerSound;
	[SerializeField]
	private AudioClip objectActivatedSound;
	[SerializeField]
	private Texture2D eliteTexture;
	[SerializeField]
	private Texture2D normalTexture;

	private bool isPressed;

	/// <summary>
	/// World position of the model at Awake; releasing tweens back to it in world space, while
	/// pressing moves in local space.
	/// </summary>
	Vector3 initPos = Vector3.zero;
	GameObject model;

	private bool markedToDeleteknobs = false;
	
	public bool MarkedToDeleteknobs
	{
		get
		{
			return markedToDeleteknobs;
		}
		set
		{
			markedToDeleteknobs = value;
		}
	}

	private AudioSource myAudio;
	AudioSource myOtherAudio;
	AudioSource myTimerAudio;
	Material myMaterial;

	#endregion
	
	#region Unity Lifecycle
	
	public void Awake()
	{
		// Three sources: the component's own for press and release, an added one for the
		// target-activated sound so the two can overlap, and another added one for the timer loop.
		myAudio = audio;
		myOtherAudio = gameObject.AddComponent<AudioSource>();
		myTimerAudio = gameObject.AddComponent<AudioSource>();
		model = transform.FindChild("Model").gameObject;
		initPos = model.transform.position;

		if (objectsToActivate == null)
		{
			return;
		}
		// When pressing activates the targets, they start deactivated so the unpressed button
		// matches their state.
		if (pressedMeansActivate)
		{
			foreach (GameObject obj in objectsToActivate)
			{
				obj.SendMessage("Deactivate");
			}
		}
		// Each button type shows a different region of its texture through the offset.
		switch (buttonType)
		{
		case ButtonType.PressConstant:
			model.renderer.material.mainTextureOffset = Vector2.zero;
			break;
		case ButtonType.PressOnce:
			model.renderer.material.mainTextureOffset = new Vector2(0.5f,0.0f);
			break;
		case ButtonType.PressTimer:
			model.renderer.material.mainTextureOffset = new Vector2(0.0f,-0.5f);
			break;
		case ButtonType.PressToggle:
			model.renderer.material.mainTextureOffset = new Vector2(0.5f,-0.5f);
			break;
		}
	}

	public void Update()
	{
	}

	public void OnDrawGizmos()
	{
		if (drawGizmoConnections && objectsToActivate.Length > 0)
		{
			foreach(GameObject obj in objectsToActivate)
			{
				if (obj != null)
				{
					Debug.DrawLine(transform.position, obj.transform.position, Color.magenta);
				}
			}
		}
	}
	
	public void OnTriggerEnter(Collider col)
	{
		// Rocks, and enemies with CanActivateButtons, press buttons the same way the player does.
		if (col.CompareTag("Player") || col.GetComponent<Rock>() != null || (col.GetComponent<Enemy>() != null && col.GetComponent<Enemy>().CanActivateButtons))
		{
			switch (buttonType)
			{
			case ButtonType.PressConstant:
				if (!isPressed)
				{
					SetPressed(true, false, true);
				}
				break;
			case ButtonType.PressOnce:
				if (!isPressed)
				{
					SetPressed(true, false, true);
				}
				break;
			case ButtonType.PressTimer:
				if (!isPressed)
				{
					// SetPressed must run first because destroyTimer true calls StopAllCoroutines,
					// which would end timer coroutines started before it. PressedTimer is started
					// by name so that SetPressed can stop it with StopCoroutine.
					SetPressed(true, false, true);
					StartCoroutine("PressedTimer");

					StartCoroutine(TimeCounter(pressTimer, this.gameObject));
				}
				break;
			case ButtonType.PressToggle:
				// Toggle flips state on every entry. Turning on shows knobs, plays sound and keeps
				// coroutines running; turning off skips the animation and stops coroutines and
				// timer graphics.
				isPressed = !isPressed;
				SetPressed(isPressed, !isPressed, !isPressed);
				break;
			}
		}
	}
	
	#endregion

	public void SwitchTextureToElite()
	{
		if (myMaterial == null)
		{
			myMaterial = GetComponentInChildren<MeshRenderer>().material;
		}
		myMaterial.mainTexture = eliteTexture;
	}
		
	public void SwitchTextureToNormal()
	{
		if (myMaterial == null)
		{
			myMaterial = GetComponentInChildren<MeshRenderer>().material;
		}
		myMaterial.mainTexture = normalTexture;
	}
	
	private IEnumerator TimeCounter(float totalTime, GameObject root)
	{
		// Removes any earlier countdown, then waits to the end of the frame so the destroyed Timer
		// children are gone before a new one of the same name is parented here.
		foreach (Transform t in root.transform)
		{
			if (t.gameObject != null && t.name == "Timer")
			{
				GameObject.Destroy(t.gameObject);
			}
		}

		yield return new WaitForEndOfFrame();

		// Sixteen equal waits of pressTimer/16 add up to pressTimer: one before the loop and
		// fifteen inside it, each step shifting the texture offset left by 1/16. For pressTimer 4,
		// each wait is 0.25 s and the offset moves 15/16 in all.
		int stepsLeft = 15;
		
		GameObject timer = (GameObject)Instantiate (timerPrefab, root.transform.position, Quaternion.identity);
		iTween.FadeFrom(timer, 0f, 0.25f);

		timer.name = "Timer";
		timer.transform.parent = root.transform;
		timer.transform.localRotation = Quaternion.Euler(270,90,90);
		timer.renderer.enabled = true;
		yield return new WaitForSeconds (pressTimer / 16f);
		
		while (stepsLeft > 0) {
			stepsLeft--;
			
			if(timer != null){
				timer.renderer.material.mainTextureOffset -= new Vector2(1f/16f,0f);
			}
			
			yield return new WaitForSeconds (pressTimer / 16f);
		}

		// The timer fades over 0.25 s and is then destroyed; the null checks cover it being
		// destroyed meanwhile, for example by SetPressed.
		if (timer != null)
		{
			iTween.FadeTo(timer, 0f, 0.25f);	
		}
		yield return new WaitForSeconds (0.25f);

		if (timer != null)
		{
			Destroy(timer);	
		}
	}
	
	public void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Player") || col.GetComponent<Rock>() != null || col.GetComponent<Enemy>() != null && col.GetComponent<Enemy>().CanActivateButtons)
		{
			switch (buttonType)
			{
			// Only a constant button releases on exit, with no knobs or sound and without stopping
			// coroutines.
			case ButtonType.PressConstant:
				SetPressed(false, true, false);
				break;
			case ButtonType.PressOnce:
				break;
			case ButtonType.PressTimer:
				break;
			case ButtonType.PressToggle:
				break;
			}
		}
	}

	public void SetPressed(bool press, bool dontShowAnimation, bool destroyTimer)
	{
		// Every change of state ends a pending auto-release and silences the press source, so the
		// sound for the new state can start.
		StopCoroutine("PressedTimer");
		myAudio.loop = false;
		myAudio.Stop();
		
		if (destroyTimer)
		{
			// This also ends TimeCounter, the timer loop sound and any pending DoPressedSound of
			// this button.
			StopAllCoroutines();
			foreach (Transform t in gameObject.transform)
			{
				if (t.gameObject != null && t.name == "Timer")
				{
					GameObject.Destroy(t.gameObject);
				}
			}
		}
		
		isPressed = press;
		
		string message = string.Empty;
		
		if (isPressed)
		{
			if (pressedMeansActivate)
			{
				message = "Activate";
			}
			else
			{
				message = "Deactivate";
			}
			
			// A pressed model sinks to local z -0.8 over half a second.
			iTween.MoveTo(
				model,
				iTween.Hash(
				"islocal", true,
				"position", new Vector3(model.transform.localPosition.x, model.transform.localPosition.y,-0.8f),
				"time", 0.5f, 
				"easetype", iTween.EaseType.linear)
				);
		}
		else
		{
			if (pressedMeansActivate)
			{
				message = "Deactivate";
			}
			else
			{
				message = "Activate";
			}
			
			iTween.MoveTo(
				model,
				iTween.Hash(
				"position", initPos,
				"time", 0.5f, 
				"easetype", iTween.EaseType.linear)
				);
		}
		
		// Knobs and sounds appear only when the change is shown; an auto-release or a toggle-off
		// is silent here.
		if (objectsToActivate != null)
		{
			foreach (GameObject obj in objectsToActivate)
			{
				obj.SendMessage(message);
			}
			
			if (!dontShowAnimation)
			{
				GenerateKnobs();
				StartCoroutine(DoPressedSound(press));
			}
		}
	}
	
	private void GenerateKnobs()
	{
		GameObject knob;
		foreach (GameObject obj in objectsToActivate)
		{
			// Each knob appears at its target, moved 5 units lower on z.
			knob =	(GameObject)Instantiate (buttonKnobPrefab, obj.transform.position, Quaternion.identity);
			knob.transform.position = new Vector3(knob.transform.position.x, knob.transform.position.y, knob.transform.position.z-5f);
		}

	}

	/// <summary>
	/// These empty receivers let a button be the target of another button, since SendMessage by
	/// default reports an error when no receiver is found.
	/// </summary>
	public void Activate()
	{
	}

	public void Deactivate()
	{
	}

	private IEnumerator PressedTimer()
	{
		// Starts the timer loop by name so it can be stopped by name below.
		StartCoroutine("PlayGameButtonTimerSound");
		
		yield return new WaitForSeconds(pressTimer);
		// After pressTimer seconds the button releases without knobs. Because destroyTimer is
		// false, this coroutine keeps running, so it can stop the loop and play the release sound
		// itself.
		SetPressed(false, true, false);

		StopCoroutine("PlayGameButtonTimerSound");
		myTimerAudio.loop = false;
		myTimerAudio.Stop();
		
		PlayGameButtonReleasedSound();
	}
	
	/// <summary>
	/// Plays the press or release sound, then at the end of the frame plays the target-activated
	/// sound on the second source.
	/// </summary>
	IEnumerator DoPressedSound(bool pressed)
	{
		if (pressed)
		{	
			PlayGameButtonPressedSound();
		}
		else
		{
			PlayGameButtonReleasedSound();
		}
		
		yield return new WaitForEndOfFrame();
		
		PlayObjectActivatedSound();
	}

	public void PlayGameButtonPressedSound()
	{
		if (PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea)
        {
			// If a sound is already playing on this source, it is not cut off; the new one is
			// skipped.
			if (!myAudio.isPlaying)
			{
				myAudio.clip = buttonPressedSound;
				myAudio.volume = AudioManager.Instance.ButtonPressSoundVolume;
				myAudio.Play();
			}
		}
	}
	
	public void PlayGameButtonReleasedSound()
	{
		if (PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea)
		{
			if (!myAudio.isPlaying)
			{
				myAudio.clip = buttonReleasedSound;
				myAudio.volume = AudioManager.Instance.ButtonPressSoundVolume;
				myAudio.Play();
			}
		}
	}
	
	private IEnumerator PlayGameButtonTimerSound()
	{
		// Takes over the shared timer sound by stopping the previous owner's loop coroutine and
		// audio.
		if (CurrentPlayingTimer != null)
		{
			CurrentPlayingTimer.GetComponent<GameButton>().StopCoroutine("PlayGameButtonTimerSound");
			CurrentPlayingTimer.Stop();
		}
		
		CurrentPlayingTimer = myTimerAudio;
		myTimerAudio.clip = buttonTimerSound;
		myTimerAudio.volume = AudioManager.Instance.ButtonTimerSoundVolume;

		// Runs until stopped by name or by StopAllCoroutines, restarting the clip whenever it ends
		// while sound is on, the area is current and the game is not paused.
		while (true)
		{
			if (PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea && !StatsManager.IsGamePausedInPrefs())
			{
				if (!myTimerAudio.isPlaying)
				{
					myTimerAudio.Play();
				}
			}

			yield return null;
		}
	}
		
	private void PlayObjectActivatedSound()
	{
		if (PlayerPrefs.GetInt("SoundON", 1) == 1 && area == Player.CurrentArea)
        {
			if (!myOtherAudio.isPlaying)
			{
				myOtherAudio.clip = objectActivatedSound;
				myOtherAudio.volume = AudioManager.Instance.ButtonObjectActivateSoundVolume;
				myOtherAudio.Play();
			}
		}
	}
}
