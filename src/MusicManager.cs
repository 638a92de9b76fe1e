/*
 * Keeps one persistent music player that cross-fades between two audio sources with iTween volume
 * tweens. Each MusicType maps to one theme clip. A "MusicON" pref of 0 blocks playback but still
 * records the requested type. The tweens ignore time scale, so fades still run while the game is
 * paused.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public static MusicManager Instance = null;
			
	public AudioSource Audio1, Audio2;
	public AudioClip MainMenuTheme;
	public AudioClip IntroTheme;
	public AudioClip OutroTheme;
	public AudioClip EdenTheme;
	public AudioClip CavernTheme;
	public AudioClip MinesTheme;
	public AudioClip PsychoTheme;
	public AudioClip DarkTheme;
	public AudioClip CenterTheme;
	public AudioClip MantleTheme;

	private int currentAudioSource = 0;
	
	//stuff for music fading
	private bool isPlaying = false;
	/// <summary>
	/// Fade times are in seconds. The first start fades in over 0.1, stopping takes 0.25, and theme
	/// switches cross-fade over 0.5.
	/// </summary>
	private float fadeInTime = 0.1f;
	private float fadeOutTime = 0.25f;
	private float crossFadeTime = 0.5f;
	
	public MusicType currentMusicType = MusicType.Main;
		
	public static void PlayMusic(MusicType type)
	{
		if (Instance != null)
		{
			Instance.PlayTheMusic(type);
		}
	}
	
	public static void StopMusic()
	{
		if (Instance != null)
		{
			Instance.StopTheMusic();
		}
	}
	
	/// <summary>
	/// Only the first instance becomes Instance, and later copies are destroyed. DontDestroyOnLoad
	/// is still called on every copy.
	/// </summary>
	public void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}
			
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void StopTheMusic()
	{
		isPlaying = false;
		iTween.AudioTo(Audio1.gameObject, iTween.Hash("volume", 0, "pitch", 1, "time", fadeOutTime, "ignoretimescale", true));
		iTween.AudioTo(Audio2.gameObject, iTween.Hash("volume", 0, "pitch", 1, "time", fadeOutTime, "ignoretimescale", true));
	}
	
	//audio manager
	public void PlayTheMusic(MusicType type)
	{
		// While music plays, asking for the current type again does nothing, so the theme does not
		// restart.
		if (isPlaying)
		{
			if (type == currentMusicType || PlayerPrefs.GetInt("MusicON") == 0)
				return;
		}
		
		if (PlayerPrefs.GetInt("MusicON") == 0)
		{
			currentMusicType = type;
			return;
		}

		switch (type)
		{
		case MusicType.Mine:
			ChangeMusic(MinesTheme);
			break;
			
		case MusicType.Eden:
			ChangeMusic(EdenTheme);
			break;
			
		case MusicType.Cave:
			ChangeMusic(CavernTheme);
			break;		

		case MusicType.Psycho:
			ChangeMusic(PsychoTheme);
			break;
		
		case MusicType.Dark:
			ChangeMusic(DarkTheme);
			break;

		case MusicType.Center:
			ChangeMusic(CenterTheme);
			break;

		case MusicType.Main:
			ChangeMusic(MainMenuTheme);
			break;

		case MusicType.Intro:
			ChangeMusic(IntroTheme);
			break;

		case MusicType.Outro:
			ChangeMusic(OutroTheme);
			break;
			
		case MusicType.Mantle:
			ChangeMusic(MantleTheme);
			break;		
		}
		
		currentMusicType = type;
	}
	
	/// <summary>
	/// A currentAudioSource of 0 means Audio1 is the audible source. The new clip then starts on
	/// Audio2, Audio1 fades to 0, and Audio2 rises to MusicGeneralVolume, with the roles swapping
	/// on the next call.
	/// </summary>
	private void ChangeMusic(AudioClip audioClip)
	{
		float fadetime = crossFadeTime;
		if (!isPlaying)
			fadetime = fadeInTime;
		
		isPlaying = true;
		
		if (currentAudioSource == 0)
		{
			Audio2.clip = audioClip;
			Audio2.Play();
			currentAudioSource = 1;
			
			iTween.AudioTo(Audio1.gameObject, iTween.Hash("volume", 0, "pitch", 1, "time", fadetime, "ignoretimescale", true));
			iTween.AudioTo(Audio2.gameObject, iTween.Hash("volume", AudioManager.Instance.MusicGeneralVolume, "pitch", 1, "time", fadetime, "ignoretimescale", true));
		}
		else
		{
			Audio1.clip = audioClip;
			Audio1.Play();
			currentAudioSource = 0;
			
			iTween.AudioTo(Audio2.gameObject, iTween.Hash("volume", 0, "pitch", 1, "time", fadetime, "ignoretimescale", true));
			iTween.AudioTo(Audio1.gameObject, iTween.Hash("volume", AudioManager.Instance.MusicGeneralVolume, "pitch", 1, "time", fadetime, "ignoretimescale", true));
		}
	}
}
