using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Lays out level slots in packs of 4 rows by 5 columns (20 per pack), scrolls the camera between
/// packs, and lets the player swap two levels.
/// </summary>
public class LevelSelector : MonoBehaviour 
{
	#region constants
	private const int rowCount = 4;
	private const int columnCount = 5;
	#endregion
	
	#region objects
	[SerializeField]
	private GameObject levelslotPrefab;
	
	[SerializeField]
	private GameObject levelPackPrefab;
	
	[SerializeField]
	private GameObject nextButton;
	
	[SerializeField]
	private GameObject previousButton;

	[SerializeField]
	private GameObject changeButton;
	
	[SerializeField]
	private GameObject cameraGameObject;
	
	[SerializeField]
	private GameObject managerPrefab;
	
	private List<GameObject> levelPacks = new List<GameObject>();
	
	private List<GameObject> levelSlotsList = new List<GameObject>();
	#endregion
	
	#region general
	private int currentSceneIndex;	

	private bool levelChange;
	
	public bool LevelChange
	{
		get { return levelChange;}
	}
	
	public GameObject ManagerPrefab
	{
		get {return managerPrefab;}
	}
	#endregion
	
	[HideInInspector]
	public LevelSlot FirstLevelToChange;
	
	[HideInInspector]
	public LevelSlot SecondLevelToChange;
	
	private List<string> levelsList = new List<string>();
	public List<string> LevelsList
	{
		get {return levelsList;}
		set {levelsList = value;}
	}
	
	private List<LevelDecoType> levelsDecoType = new List<LevelDecoType>();
	public List<LevelDecoType> LevelsDecoType
	{
		get { return levelsDecoType;}
		set { levelsDecoType = value;}
	}

	//load the levels from the levels.txt config file located in the resources folder
	//the text file should contain the names of the levels to use
	[SerializeField]
	private TextAsset levels;
	public void Awake()
	{		
		string line = string.Empty;
		
		StringReader reader = null;
		
		// Saved list data takes precedence over the bundled text asset.
		if (!StatsManager.IsSavedLevelListData())
		{
			reader = new StringReader(levels.text);
		}
		else
		{
			reader = new StringReader(StatsManager.GetSavedListData());
		}
			
		line = reader.ReadLine();
		while (line != null)
		{
			// Any line containing '-' is skipped, so a level name cannot contain a hyphen.
			if (line.Contains("-"))
			{
				line = reader.ReadLine();
				continue;
			}
			
			string[] levelData = line.Split(new char[] { ',' });
			string levelName = levelData[0];
			
			// The optional second comma field must name a LevelDecoType exactly, or Enum.Parse
			// throws. It defaults to Mine.
			if (levelData.Length > 1)
				levelsDecoType.Add( (LevelDecoType) System.Enum.Parse(typeof(LevelDecoType),levelData[1]) );
			else
				levelsDecoType.Add( LevelDecoType.Mine);
			
			levelsList.Add(levelName);
			line = reader.ReadLine();
		}
		
		// Only levelsList is replaced; levelsDecoType keeps the entries parsed above.
		GameManager gameManagerInScene = (GameManager) FindObjectOfType( typeof(GameManager) );
		if( gameManagerInScene != null )
		{
			Debug.Log("Overriding level list with current list from game");
			levelsList = gameManagerInScene.LevelsList ;
			Destroy( gameManagerInScene.gameObject );
		}
	}
	
	#region start/update
	public void Start () 
	{
		currentSceneIndex = 0;
		
		//define start and end points for the first level slot
		float xPos = -12.0f;
		// Columns step by 2.5 (-12, -9.5, -7, -4.5, -2) and rows by 3 (10, 7, 4, 1).
		float yPos = 10.0f;
		
		int currentRow = 0;
		int currentColumn = 0;
		
		//create the first level pack
		CreateScenePack(currentSceneIndex+1);
		
		foreach (string levelName in levelsList)		
		{
			
			//create an instance of a level slot prefab
			GameObject levelSlotObject = (GameObject)Instantiate(levelslotPrefab, Vector3.zero, Quaternion.Euler(90, 180, 0));
			
			//parent the slot to the current level pack
			levelSlotObject.transform.parent = levelPacks[levelPacks.Count - 1].transform;
			
			//position the level slot according to the current row
			levelSlotObject.transform.localPosition = new Vector3(xPos, yPos, 0);
			
			//change the text mesh of the instantiated level to the name of the level
			levelSlotObject.GetComponentInChildren<TextMesh>().text = levelName;
			levelSlotObject.GetComponent<LevelSlot>().LevelName = levelName;
			levelSlotObject.GetComponent<LevelSlot>().Selector = this;
			
			//add level to list of slots
			levelSlotsList.Add(levelSlotObject);
			
			//increment the start horizontal level
			xPos += 2.5f;
					
			//increment coder and determine position of next level to create
			currentColumn++;
			if (currentColumn >= columnCount)
			{
				xPos = -12.0f;
				yPos -= 3f;
				
				currentColumn = 0;
				currentRow++;
				if (currentRow >= rowCount)
				{
					xPos = -12.0f;
					yPos = 10.0f;
					
					currentRow = 0;
					
					// Used as a pack counter during layout; GotoSceneIndex(0) resets it
					// afterwards.
					currentSceneIndex++;
					
					// A new pack is made only if levels remain. For example, 20 levels give one
					// pack and 21 give two.
					if (levelSlotsList.Count < levelsList.Count)
						CreateScenePack(currentSceneIndex+1);
				}
			}
		}
		
		//goo to the first scene index, so the camera stays at the origin
		GotoSceneIndex(0);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		//animate the position of the level selector camera to the next scene pack, in iTween form
		Vector3 targetPosition = new Vector3(levelPacks[currentSceneIndex].transform.position.x-7, cameraGameObject.transform.position.y, cameraGameObject.transform.position.z);

		// Packs sit at x = 7 + 50·i, so the camera target x is 50·i. For example, pack 2 gives
		// 100.
		iTween.MoveUpdate(cameraGameObject, targetPosition, 1.0f);
	}
	
	//create a prefab instance pack based on a prefab variable and add it to the list of level packs
	public void CreateScenePack(int currentScene)
	{
		levelPacks.Add((GameObject)Instantiate(levelPackPrefab));
		levelPacks[levelPacks.Count-1].name = "Scene" + currentScene;
		// Pack i is placed at x = 7 + 50·i, y = -2. For example, the third pack (i = 2) sits at x
		// = 107.
		levelPacks[levelPacks.Count-1].transform.position = new Vector3(7+50*(levelPacks.Count-1), -2, 0);
	}
	
	//move on the selector to the next level pack
	public void GotoSceneIndex(int sceneIndex)
	{
		currentSceneIndex = sceneIndex;	
	}
	#endregion
	
	#region button events
	//the next pack button was clicked go to the next level pack and disable buttons for the next half a second,
	//cancel any running coroutine that disables the 
	public void GotoNextPack()
	{
		// Stopping by name works because the coroutine is started by name. Each press restarts the
		// half-second lock.
		StopCoroutine("DisableSwitch");		
		SwitchingLevelPacks = true;
		
		currentSceneIndex++;
		
		// Clamped so the index never passes the last pack.
		if (currentSceneIndex >= levelPacks.Count)
			currentSceneIndex = levelPacks.Count-1;
		
		StartCoroutine("DisableSwitch");
	}
	
	//the previous pack button was clicked go to the previous level pack and disable buttons for half a second,
	//cancel any running coroutine that disables the 
	public void GotoPreviousPack()
	{
		StopCoroutine("DisableSwitch");		
		SwitchingLevelPacks = true;
		
		currentSceneIndex--;
		
		if (currentSceneIndex <= 0)
			currentSceneIndex = 0;		
		
		StartCoroutine("DisableSwitch");
	}
	
	[HideInInspector]
	public bool SwitchingLevelPacks;
	//Half a second wait to allow for pack animation to avoid pressing of multiple buttons
	private IEnumerator DisableSwitch()
	{
		yield return new WaitForSeconds(0.5f);
		SwitchingLevelPacks = false;
	}
	#endregion
	
	#region level switching stuff
	//changes the select level state from normal to change and backwards and allows the player to change positions
	//with the levels
	public void EnableChangeLevel(bool newLevelChange)
	{
		levelChange = newLevelChange;
		if (levelChange)
		{
			changeButton.renderer.material.color = Color.gray;
		}
		else
		{
			changeButton.renderer.material.color = Color.white;
		}
		
		// Both selections lose their highlight whenever the mode toggles either way.
		if (FirstLevelToChange != null)
			FirstLevelToChange.renderer.material.color = Color.white;
		if (SecondLevelToChange != null)
			SecondLevelToChange.renderer.material.color = Color.white;
	}
	
	
	//switches the level names between the two selectors stored in the variables FirstLevelToChange and 
	//SecondLevelToChange
	public void SwitchLevels()
	{
		//get the temp name of the first level to change so that it can be stored and used later
		string tempName = FirstLevelToChange.LevelName;
		
		FirstLevelToChange.LevelName = SecondLevelToChange.LevelName;
		FirstLevelToChange.GetComponentInChildren<TextMesh>().text = SecondLevelToChange.LevelName;
		
		SecondLevelToChange.LevelName = tempName;
		SecondLevelToChange.GetComponentInChildren<TextMesh>().text = tempName;
		
		//change the values in the list so that it can be loaded back to the level selector
		for (int i = 0; i < levelsList.Count; i++)
		{
			// The slots already hold swapped names, so each name maps to the other. For example,
			// [A,B] with First=A, Second=B becomes First=B, Second=A, and the list becomes [B,A].
			// Both selections must be non-null.
			if (levelsList[i] == FirstLevelToChange.LevelName)
			{
				levelsList[i] = SecondLevelToChange.LevelName;
			}
			else if (levelsList[i] == SecondLevelToChange.LevelName)
			{
				levelsList[i] = FirstLevelToChange.LevelName;
			}
		}
		
		EnableChangeLevel(false);
	}
	#endregion
}
