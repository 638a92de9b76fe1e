/*
 * Drives a boss enemy's appearance, entrance and death. Start plays the idle clip only when no
 * entrance clip is set. Update keeps the mesh hidden for the Encounter4 entrance until Show runs.
 * Show is a coroutine that reveals the mesh, plays the entrance with timed camera shakes and
 * stomps, then restarts the music. PlayDieAnimation reports level-specific achievement progress,
 * plays the death clip and then hides the renderer.
 */
using System.Collections;
using UnityEngine;

public class FinalBoss : MonoBehaviour
{
	public Texture2D SwirlyTexture;
	
	public SkinnedMeshRenderer skinnedMeshRenderer;
	[SerializeField] private AudioClip[] stompAudioClip;
	[HideInInspector] public AudioSource MyAudioSource;
	[HideInInspector] public bool AlreadyShown;
	
	/// <summary>
	/// Empty means no entrance clip, so Start plays the idle clip and Show crossfades to idle.
	/// </summary>
	public string animationString = string.Empty; 
	public string animationIdleString = "Idle";
	public string animationDieString = "Hurt";
	
	private SkinnedMeshRenderer rend;
	
	public void Awake()
	{
		gameObject.AddComponent<AudioSource>();
		MyAudioSource = gameObject.AddComponent<AudioSource>();
	}
	
	public IEnumerator Start()
	{
		// Cached once and used by Update, so it holds the first SkinnedMeshRenderer found among
		// the children.
		rend = GetComponentInChildren<SkinnedMeshRenderer>();
		
		if (animationIdleString != string.Empty && animationString == string.Empty)
		{
			GetComponentInChildren<Animation>().Play( animationIdleString );
			// The growl starts 0.1 seconds after the idle clip starts.
			yield return new WaitForSeconds(0.1f);
			GetComponent<Enemy>().PlayGrowlSound();
		}
		
		yield return null;
	}
	
	
	public void Update()
	{
		// Runs every frame, so re-enabling the renderer elsewhere is undone until Show sets
		// AlreadyShown.
		if (animationString == "Encounter4_Entrance_1" && AlreadyShown == false)
		{
			rend.enabled = false;
		}
	}
	
	private IEnumerator UpdateSwirlyTexture()
	{
		while (true)
		{
			yield return new WaitForSeconds(20.0f);
			skinnedMeshRenderer.materials[1].mainTexture = SwirlyTexture;
		}
	}
	
	public void Hide()
	{
		foreach (SkinnedMeshRenderer skmr in GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			skmr.enabled = false;
		}
	}
	
	public IEnumerator Show()
	{
		// Set before the mesh is enabled so that Update stops hiding it.
		AlreadyShown = true;
		GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;

			
		if (animationString != string.Empty)
		{
			GetComponentInChildren<Animation>().Play( animationString );
			GetComponentInChildren<Animation>().CrossFadeQueued( "Idle" );
			

			if (animationString == "Encounter4_Entrance_1")
			{
				// Stomps land at 45% and 75% of the clip, and the last wait ends with it: a 4 s
				// clip stomps at 1.8 s and 3.0 s, and the music restarts at 4.0 s.
				yield return new WaitForSeconds(GetComponentInChildren<Animation>()[animationString].length*0.45f);
				iTween.ShakePosition(Camera.main.gameObject, new Vector3(0,0.1f,0), 0.25f);
				PlayStompSound();
				yield return new WaitForSeconds(GetComponentInChildren<Animation>()[animationString].length*0.30f);
				iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.1f,0,0), 0.25f);
				PlayStompSound();
				yield return new WaitForSeconds(GetComponentInChildren<Animation>()[animationString].length*0.25f);
			}
				
		}
		else
		{
			GetComponentInChildren<Animation>().CrossFade( animationIdleString );
		}
		
		
		if (MusicManager.Instance)
		{
			MusicManager.Instance.PlayTheMusic(MusicManager.Instance.currentMusicType);
		}
	}

	
	public void PlayStompSound()
	{
		// A stomp needs sound on (1 when the key is absent) and the shared Smasher counter below
		// the AudioManager cap.
		if (PlayerPrefs.GetInt("SoundON", 1) == 1 && Smasher.NumberOfSmasherSounds < AudioManager.Instance.MaxNumberOfSmasherSounds)
		{
			Smasher.NumberOfSmasherSounds++;
			// The integer Random.Range excludes its maximum, so every clip index can be chosen.
			var stompNumber = Random.Range(0, stompAudioClip.Length);
			iTween.Stab(gameObject, iTween.Hash("audioclip", stompAudioClip[stompNumber], "delay", 0f, "volume", AudioManager.Instance.EnemyBossStompSoundVolume));
		}
	}
	
	
	public void PlayDieAnimation()
	{
		StartCoroutine(DieCoroutine());
	}
		
	private IEnumerator DieCoroutine() 
	{
		if (Application.loadedLevelName == "Level020")
		{
			GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.rollingStone", 110.0f);
		}
		
		if (Application.loadedLevelName == "Level040")
		{
			GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.electricFeel", 110.0f);
		}
		
		if (Application.loadedLevelName == "Level050")
		{
			GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.bigBBQ", 110.0f);
		}
		
		if (Application.loadedLevelName == "Level060")
		{
			GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.spikeHead", 110.0f);
		}
		
		// Level080 also needs this particular death clip.
		if (Application.loadedLevelName == "Level080" && animationDieString == "Encounter4_Defeat_3")
		{
			GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.fallOfTheGreedy", 110.0f);
		}
		
		// The collider goes off before the death clip plays.
		GetComponent<CapsuleCollider>().enabled = false;
		GetComponentInChildren<Animation>().CrossFade(animationDieString);
		yield return new WaitForSeconds(GetComponentInChildren<Animation>()[animationDieString].length);
		
		// This runs after waiting the full death clip length.
		GetComponentInChildren<Renderer>().enabled = false;
	}
}
