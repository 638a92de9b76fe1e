/*
 * Spawns the player at a level entrance and restores the level's interactive objects around that
 * spawn. On Start, a primary entrance hides a final boss that has not yet been shown and stops the
 * music when a boss is assigned, then calls ResetDoor if no "TutorialPlane"-tagged object exists
 * or the main menu level is loaded. ResetDoor resets saws, rocks, enemies, items and coils, then
 * runs the OpenDoor coroutine. After one second, OpenDoor spawns and animates the player, waits
 * for any boss reveal, then hands over control, activates hazards, records level stats and links
 * the player to this entrance.
 */
using UnityEngine;
using System.Collections;

public class DoorEntrance: MonoBehaviour 
{
	[SerializeField]
	private GameObject playerGameObjectToSpawn;
	[SerializeField]
	private FinalBoss finalBoss;
	[SerializeField]
	private PlayerArea areaToAssignPlayer;
	[SerializeField]
	private bool isPrimary = true;
	
	[SerializeField]
	private Texture2D eliteTexture;
	[SerializeField]
	private Texture2D normalTexture;
	
	/// <summary>
	/// Filled on the first texture switch; Renderer.material gives this renderer its own material
	/// instance, so later texture changes touch only this door.
	/// </summary>
	private new Material material;
	
	public PlayerArea AreaToAssignPlayer {
		get { return areaToAssignPlayer; }
	}
	
	public bool IsPrimary
	{
		get { return isPrimary; }
		set { isPrimary = value; }
	}
	
	public void Start()
	{
		// A non-primary entrance skips boss hiding, music stopping and the automatic reset.
		if (!isPrimary)
			return;
		
		if (finalBoss)
		{
			if (!finalBoss.AlreadyShown)
				finalBoss.Hide();
			
			// Stop the music
			if (MusicManager.Instance)
				MusicManager.Instance.StopTheMusic();
		}
		
		// A scene with a tutorial plane that is not the main menu gets no automatic reset, so no
		// player is spawned here.
		if (GameObject.FindGameObjectWithTag("TutorialPlane") == null || Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
			ResetDoor();

	}
	
	public void SwitchTextureToElite() 
	{
		if (material == null)
			material = GetComponentInChildren<SkinnedMeshRenderer>().material;
		material.mainTexture = eliteTexture;
	}
	
	public void SwitchTextureToNormal() 
	{
		if (material == null)
			material = GetComponentInChildren<SkinnedMeshRenderer>().material;
		
		material.mainTexture = normalTexture;
	}
	
	/// <summary>
	/// FindObjectsOfType returns only active objects, so anything inactive at this moment keeps its
	/// state.
	/// </summary>
	public void ResetDoor()
	{
		// Saw Traps
		Saw[] saws = (Saw[])FindObjectsOfType(typeof(Saw));
		foreach(Saw saw in saws)
			saw.Reset();

		Rock[] rocks = (Rock[])GameObject.FindObjectsOfType(typeof(Rock));
		foreach(Rock rock in rocks)
			rock.Reset();
		
		Enemy[] enemies = (Enemy[])GameObject.FindObjectsOfType(typeof(Enemy));	
		foreach (Enemy enemy in enemies)
			enemy.Reset();
		
		PickableItem[] items = (PickableItem[])GameObject.FindObjectsOfType(typeof(PickableItem));	
		foreach (PickableItem item in items)
			item.Reset();
		
		CoilStart[] coils = (CoilStart[])GameObject.FindObjectsOfType(typeof(CoilStart));	
		foreach(CoilStart coil in coils)
			coil.Reset();

		StartCoroutine(OpenDoor());		

	}
	
	/// <summary>
	/// Unlike ResetDoor, this spawns no player and resets nothing: rocks die and enemies die
	/// permanently.
	/// </summary>
	public void ResetGameAndStop()
	{
		Rock[] rocks = (Rock[])GameObject.FindObjectsOfType(typeof(Rock));
		foreach (Rock rock in rocks)
			rock.Die();
		
		Enemy[] enemies = (Enemy[])GameObject.FindObjectsOfType(typeof(Enemy));	
		foreach (Enemy enemy in enemies)
			enemy.DiePermanently();
	}
	
	private IEnumerator OpenDoor()
	{
		// wait for a while
		yield return new WaitForSeconds(1.0f);
		
		// With no prefab set, the coroutine ends after the one-second wait and leaves the stats
		// untouched.
		if (playerGameObjectToSpawn != null)
		{
			// assign the area player so we are able to know when the player reached it
			Player.CurrentArea = areaToAssignPlayer;
			
			// instantiate the player and put him a little bit in front of the door
			GameObject player;
			// The spawn point sits 0.15 units along the door's negative forward axis, with the
			// door's rotation.
			player = (GameObject) Instantiate(playerGameObjectToSpawn, transform.position - transform.forward*0.15f, transform.rotation);
		
			// animate him
			player.GetComponentInChildren<Animation>().Play("Enter");
			player.transform.Rotate(new Vector3(90, 0, 0));
			// Kinematic during the entrance animation so physics does not move the player; undone
			// after the reveal below.
			player.rigidbody.isKinematic = true;
		
			// open the door
			GetComponentInChildren<Animation>().Play("OpenClose");
		
			player.GetComponent<Player>().PlayDoorSound();
		
			yield return new WaitForSeconds(0.15f);
				
			player.GetComponentInChildren<Animation>().CrossFadeQueued("Stand");
		
			yield return new WaitForSeconds(1.3f);
		
			// When the boss is unshown, control waits until its Show coroutine finishes.
			if (finalBoss && !finalBoss.AlreadyShown)
				yield return StartCoroutine(finalBoss.Show());
		
			player.GetComponent<Player>().CanBeControlled = true;
			player.rigidbody.isKinematic = false;
			player.rigidbody.WakeUp();
		
			// Saw Traps
			Saw[] saws = (Saw[])FindObjectsOfType(typeof(Saw));
			// Saws are reset again here before activation, after any boss reveal.
			foreach(Saw saw in saws)
			{
				saw.Reset();
				saw.Activate();
			}
			
			// Coils
			CoilStart[] coils = (CoilStart[])FindObjectsOfType(typeof(CoilStart));
			foreach(CoilStart coil in coils)
			{
				coil.Reset();
				coil.Activate();
			}
			
			GameButton[] buttons = (GameButton[])GameObject.FindObjectsOfType(typeof(GameButton));
			foreach(GameButton btn in buttons)
				btn.SetPressed(false, true, true);
			
			Rock[] rocks = (Rock[])GameObject.FindObjectsOfType(typeof(Rock));
			foreach(Rock rock in rocks)
				rock.StartToMove();
			
			Enemy[] enemies = (Enemy[])GameObject.FindObjectsOfType(typeof(Enemy));	
			foreach (Enemy enemy in enemies)
				enemy.StartToMove();
			
			// A primary entrance starts fresh stats: time from now, extra time 0, no coins, no big
			// coin. Otherwise coins and the big coin carry over from the Player statics and extra
			// time stays unchanged.
			if (IsPrimary)
			{
				StatsManager.SetTimeAmountLevel(Time.time);
				StatsManager.SetLevelExtraTimePlayed(0);
				StatsManager.SetCoinsAmountLevel(0);
				StatsManager.SetBigCoinFoundLevel(false);
			}
			else
			{
				StatsManager.SetTimeAmountLevel(Time.time);
				StatsManager.SetCoinsAmountLevel(Player.LastCoinsGathered);
				StatsManager.SetBigCoinFoundLevel(Player.LastBigCoinFound);
			}
			
			// assign the entrance to the player
			player.GetComponent<Player>().AssignDoorEntrance(this);
			
			// unpause the game
			StatsManager.SetGamePausedInPrefs(false);
		}
	}
}
