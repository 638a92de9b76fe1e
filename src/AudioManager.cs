/*
 * Holds a volume level for each named sound and a count cap for several repeating sounds, all as
 * public fields that can be edited in the Unity inspector. It exposes the component through a
 * static Instance that is set in Awake. The class has no playback logic; nothing here reads these
 * values.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{

	/// <summary>
	/// Stays null until some AudioManager's Awake runs. With more than one in a scene, the one
	/// whose Awake runs last is kept, and the field is not cleared when that object is destroyed.
	/// </summary>
	public static AudioManager Instance = null;

	/// <summary>
	/// Values saved on the component in the inspector override these defaults, and nothing here
	/// clamps them to 0..1.
	/// </summary>
	public float GUIButtonReleaseSoundVolume = 1.0f;

	public float GUIButtonWhooshEnterVolume = 1.0f;

	public float GUIButtonWhooshExitVolume = 1.0f;

	public float CoinPickSoundVolume = 0.25f;

	public float StarPickSoundVolume = 0.25f;

	public float DoorSoundVolume = 0.25f;

	public float BarricadeSoundVolume = 0.25f;

	public float ButtonPressSoundVolume = 0.5f;

	public float ButtonTimerSoundVolume = 0.25f;

	public float ButtonObjectActivateSoundVolume = 0.25f;

	public float CoilSoundVolume = 0.25f;

	public float FanStartSoundVolume = 0.05f;

	public float FanLoopSoundVolume = 0.05f;

	public float EnemyBossDieSoundVolume = 0.5f;

	public float EnemyBossGrowlSoundVolume = 0.5f;

	public float EnemyBossStompSoundVolume = 0.4f;

	public float EnemyNormalDieSoundVolume = 0.25f;

	public float GrabbianGeneralVolume = 0.25f;

	public float GrabbianArriveAtLevelVolume = 0.5f;

	public float GrabbianVictoryCelebrationVolume = 0.25f;

	public float GrabbianTouchGroundVolume = 0.25f;

	public float GrabbianTouchStickyGroundVolume = 0.25f;

	public float GrabbianDieSplatVolume = 0.25f;

	public float GrabbianStunVolume = 0.75f;

	public float JumperSoundVolume = 0.25f;

	public float KillingRockHitSoundVolume = 0.25f;

	public float SmasherSoundVolume = 0.25f;

	public float SawChargeSoundVolume = 0.1f;

	public float SawLoopSoundVolume = 0.1f;

	public float VictoryPopOutSoundVolume = 0.25f;

	public float VictoryDingStarSoundVolume = 0.25f;

	public float VictoryTimeSoundVolume = 0.25f;

	public float VictoryCoinsSoundVolume = 0.25f;

	public float VictoryTotalStarsSoundVolume = 0.25f;

	public float EnemyYellowSoundVolume = 0.25f;

	public float EnemyBlueSoundVolume = 0.25f;

	public float EnemyBlueStepSoundVolume = 0.05f;

	public float EnemyRedSoundVolume = 0.25f;

	public float EnemyRedTeleportSoundVolume = 0.5f;

	public float MusicGeneralVolume = 0.75f;

	/// <summary>
	/// These integer caps are plain public values; nothing in this class enforces them.
	/// </summary>
	public int MaxNumberOfSmasherSounds = 2;

	public int MaxNumberOfBarricadeSounds = 3;

	public int MaxNumberOfSawSounds = 2;

	public int MaxNumberOfCoilSounds = 1;

	public int MaxNumberOfFanSounds = 2;

	public int MaxNumberOfEnemyDeathSounds = 2;

	public int MaxNumberOfEnemyBlueStepSounds = 10;

	public int MaxNumberOfEnemyYellowSounds = 2;

	public int MaxNumberOfEnemyBlueSounds = 2;

	public int MaxNumberOfEnemyRedSounds = 2;

	public void Awake( )
	{
		// Assigning here rather than in Start lets other scripts' Start methods in the same scene
		// load find Instance already set.
		Instance = this;
	}

}
