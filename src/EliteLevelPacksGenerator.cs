/*
 * Builds the level-select screen from text lists. Awake parses levelList into packs, storing each
 * level as "number,name,..."; it also reads specialStarsLevelList. It then creates one child
 * object per pack and one slot button per level, setting the slot's number, scene to load, lock
 * state, texture and trophies from StatsManager. Scale is forced to one while building and set to
 * zero at the end, so the whole screen starts invisible.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class EliteLevelPacksGenerator : MonoBehaviour 
{
	[SerializeField]
	GameObject levelSlotPrefab;
	[SerializeField]
	TextAsset levelList;
	[SerializeField]
	Texture2D elitePackPlayedLevelTexture;
	[SerializeField]
	Texture2D elitePackLockedLevelTexture;
	[SerializeField]
	ButtonGotoLevelPack eliteThemeLevelMenuButton;
	[SerializeField]
	Texture2D[] medalsTextures;
	[SerializeField]
	TextAsset specialStarsLevelList;
	
	[SerializeField]
	bool overrideLocks = false;
	
	[HideInInspector]
	public LevelDecoType LevelLockedDecoType = LevelDecoType.Elite;
	
	/// <summary>
	/// Each entry is "levelNumber,levelName,field1[,field2]". levelNumber counts across all packs,
	/// so the second pack continues numbering where the first ended.
	/// </summary>
	List<List<string>> levelPacks = new List<List<string>>();
	List<string> linearLevels = new List<string>();
	List<string> specialStarsLevels = new List<string>();
	
	public List<List<string>> LevelPacks
	{
		get { return levelPacks;}
		set { levelPacks = value; }
	}
	public List<string> SpecialStarsLevels
	{
		get { return specialStarsLevels;}
		set { specialStarsLevels = value; }
	}
	
	public void Awake () 
	{
		transform.localScale = Vector3.one;
		
		//save all the levels in a single linear list
		linearLevels = new List<string>();
		
		//two dimension list of levels, first dimension packs, second dimension levels in the pack
		levelPacks = new List<List<string>>();
		
		if(levelList != null)
		{
		    StringReader reader = new StringReader(levelList.text);
		    string levelsLine = reader.ReadLine();
			int levelNumber = 0;
			// Only the first level in the whole file is unlocked here, not the first level of each
			// pack.
			bool isFirstLevel = true;//unlock the first level!
			int currentPackNumber = -1;
			
			// Set to Eden whenever levelList is assigned, even if the file is empty.
			LevelLockedDecoType = LevelDecoType.Eden;
			
	        while (levelsLine != null)
	        {
	            //store in the list
				if(levelsLine.Contains("-"))//it signals the split of a new level pack
				{
					currentPackNumber++;
					levelPacks.Add(new List<string>());
					
					levelsLine = reader.ReadLine();
					
					//start a new pack here
				}
				else
				{
					// A level line needs at least one comma, or index 1 throws; fields past the
					// third are dropped. Example: the line "Level005,A,B" read as the sixth level
					// becomes "5,Level005,A,B".
					string[] levelAndSceneName = levelsLine.Split(',');
					string levelName = levelAndSceneName[0];
					
					if(levelAndSceneName.Length > 2)
					{
						levelPacks[levelPacks.Count - 1].Add (levelNumber+","+levelName+","+levelAndSceneName[1]+","+levelAndSceneName[2]);
					}
					else
					{
						levelPacks[levelPacks.Count - 1].Add (levelNumber+","+levelName+","+levelAndSceneName[1]);
					}
					
					linearLevels.Add(levelName);
					
					//the first level will be unlocked by default
					if(isFirstLevel)
					{
						StatsManager.SetLevelLocked(levelName, false);
						isFirstLevel = false;
					}
					
		            levelNumber++;
					levelsLine = reader.ReadLine();
				}
	        }
		}
		
		// Declared outside the pack loop, so the mirroring keeps alternating across pack
		// boundaries instead of restarting for each pack.
		float textureScaleX = 1;
		//Special levels
		specialStarsLevels = new List<string>();
		
		if(specialStarsLevelList != null)
		{
		    StringReader reader = new StringReader(specialStarsLevelList.text);
		    string levelsLine = reader.ReadLine();
			
	        while (levelsLine != null)
	        {
	            //store in the list
				specialStarsLevels.Add(levelsLine);
				
	            levelsLine = reader.ReadLine();
	        }
		}
		
		//Generate the level packs
		for(int l = 0; l < levelPacks.Count; l++)
		{
			GameObject levelPack = new GameObject("Pack"+l);
			levelPack.tag = "LevelPack";
			
			
			levelPack.transform.parent = transform;
			// Pack l is placed at x = 10000·l, offset by (-512, +384). For example, pack 2 sits at
			// (19488, 384, 0).
			levelPack.transform.localPosition = new Vector3(10000 * l, 0, 0) - new Vector3(512,-384);
			
			if(eliteThemeLevelMenuButton)
			{
				// This runs once for each pack, so the button ends up Locked whenever at least one
				// pack exists; the check after the loop relies on that.
				eliteThemeLevelMenuButton.Locked = true;
			}
			
			//Generates the levels buttons
			float row = 0;
			for(int i = 0; i < levelPacks[l].Count; i++)
			{
				// Five slots per row: indices 0-4 go on row 0, 5-9 on row 1, 10-14 on row 2, and
				// 15 or more on row 3.
				if(i >= 15)
				{
					row = 3;
				}
				else if(i >= 10)
				{
					row = 2;
				}
				else if(i >= 5)
				{
					row = 1;
				}
				else
				{
					row = 0;
				}
				
				
				// Short packs are moved down: a pack of up to 10 levels adds a full row (0.5 +
				// 0.5), and one of up to 15 adds half a row. Example: slot 7 of an 8-level pack
				// gets row 1 + 1 = 2.
				if(levelPacks[l].Count <= 15)
				{
					row += 0.5f;
				}
				
				if(levelPacks[l].Count <= 10)
				{
					row += 0.5f;
				}
				
				GameObject slot = (GameObject)Instantiate(levelSlotPrefab);
				slot.transform.parent = levelPack.transform;
				
				string[] levelNumberAndName = levelPacks[l][i].Split(',');
                slot.name = levelNumberAndName[1];
				
				if(levelNumberAndName.Length > 3)
				{
					// A fourth entry field (the third comma field in the file) names the scene to
					// load; otherwise the level name is loaded.
					slot.GetComponent<ButtonDoLevelAction>().SpecificLevelNameToLoad = levelNumberAndName[3];
				}
				else
				{
					slot.GetComponent<ButtonDoLevelAction>().SpecificLevelNameToLoad = levelNumberAndName[1];
				}
				
				slot.GetComponent<ButtonDoLevelAction>().LevelNumber = int.Parse (levelNumberAndName[0]);
				
				// Columns are 150 units apart starting at x = 162, and rows are 140 apart starting
				// at y = -80. Example: slot 7 of an 8-level pack lands at (462, -360).
				slot.transform.localPosition = new Vector3(162 + 150 * (i % 5), -80 - 140 * row, 0);
				
				// With overrideLocks, every slot gets an unlocked label, button state and texture,
				// but the trophy block below still reads the real lock state.
				if(StatsManager.IsLevelLocked(levelNumberAndName[1]) && !overrideLocks)
				{
					slot.GetComponentInChildren<TextMesh>().text = string.Empty;
					slot.GetComponent<ButtonDoLevelAction>().Locked = true;
					
					slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.mainTexture = elitePackLockedLevelTexture;
				}
				else
				{
					if(i == 0)
					{
						if(eliteThemeLevelMenuButton && eliteThemeLevelMenuButton.enabled)
						{
						}
					}
					// The label shows the 1-based number, so entry 0 displays "1".
					slot.GetComponentInChildren<TextMesh>().text = string.Empty + (slot.GetComponent<ButtonDoLevelAction>().LevelNumber+1);
					slot.GetComponent<ButtonDoLevelAction>().Locked = false;
					slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.mainTexture = elitePackPlayedLevelTexture;
					// textureScaleX flips between 1 and -1 per slot, mirroring the texture
					// horizontally on alternate slots.
					slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(textureScaleX, 1);//This is here so that the uvs get repeated on level packs
					slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.shader = Shader.Find("RGB -> Grey Texture");
				}
				
				// Locked levels hide all four trophies. Unlocked levels show three grey trophies,
				// plus Trophy4 only for levels listed in specialStarsLevels.
				if(StatsManager.IsLevelLocked(slot.name))
				{
					slot.transform.FindChild("Trophy1").GetComponent<Renderer>().enabled = false;
					slot.transform.FindChild("Trophy2").GetComponent<Renderer>().enabled = false;
					slot.transform.FindChild("Trophy3").GetComponent<Renderer>().enabled = false;
					slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = false;
				}
				else
				{
					slot.transform.FindChild("Trophy1").GetComponent<Renderer>().enabled = true;
					slot.transform.FindChild("Trophy2").GetComponent<Renderer>().enabled = true;
					slot.transform.FindChild("Trophy3").GetComponent<Renderer>().enabled = true;
					
					slot.transform.FindChild("Trophy1").GetComponent<Renderer>().material.color = Color.gray;
					slot.transform.FindChild("Trophy2").GetComponent<Renderer>().material.color = Color.gray;
					slot.transform.FindChild("Trophy3").GetComponent<Renderer>().material.color = Color.gray;
					
					bool showBigTrophy = false;
					foreach(string specialStarsLevel in specialStarsLevels)
					{
						// A match means the special line contains the slot name anywhere in it, so
						// one line holding several names marks each of them.
						if(specialStarsLevel.Contains(slot.name))
						{
							showBigTrophy = true;
						}
					}
					
					if(showBigTrophy)
					{
						slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = true;
						slot.transform.FindChild("Trophy4").GetComponent<Renderer>().material.color = Color.gray;
					}
					else
					{
						slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = false;
					}
				}
				
				
				// Earned medals switch trophies to medalsTextures[1], so that array needs at least
				// two elements. A big-coin medal takes one from the count and lights Trophy4
				// instead. Example: 3 medals with the big coin lights Trophy4, Trophy1 and
				// Trophy2.
				int currentLevelMedals = StatsManager.GetNumberOfMedalsLevel(slot.name);
				if(currentLevelMedals != 0)
				{
					if(StatsManager.GetHasMedalBigCoinLevel(slot.name))
					{
						//gets one normal trophy but receives one big trophy
						currentLevelMedals--;
						slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = true;
						slot.transform.FindChild("Trophy4").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
						slot.transform.FindChild("Trophy4").GetComponent<Renderer>().material.color = Color.gray;
					}
					
					if(currentLevelMedals >= 1)
					{
						slot.transform.FindChild("Trophy1").GetComponent<Renderer>().enabled = true;
						slot.transform.FindChild("Trophy1").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
						slot.transform.FindChild("Trophy1").GetComponent<Renderer>().material.color = Color.gray;
					}
					
					if(currentLevelMedals >= 2)
					{
						slot.transform.FindChild("Trophy2").GetComponent<Renderer>().enabled = true;
						slot.transform.FindChild("Trophy2").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
						slot.transform.FindChild("Trophy2").GetComponent<Renderer>().material.color = Color.gray;
					}
					
					if(currentLevelMedals >= 3)
					{
						slot.transform.FindChild("Trophy3").GetComponent<Renderer>().enabled = true;
						slot.transform.FindChild("Trophy3").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
						slot.transform.FindChild("Trophy3").GetComponent<Renderer>().material.color = Color.gray;
					}
				}
				
				//We need to do all this because a single placeholder image is used when the level pack is locked
				textureScaleX *= -1;
			}
		}
		
		// The body does not use i, so the same check simply repeats once per pack; with no packs,
		// the button texture is left unchanged.
		for(int i = 0; i < levelPacks.Count; i++)
		{
			if(eliteThemeLevelMenuButton && eliteThemeLevelMenuButton.enabled && eliteThemeLevelMenuButton.Locked)
			{
				eliteThemeLevelMenuButton.GetComponentInChildren<Renderer>().material.mainTexture = elitePackLockedLevelTexture;
			}
		}
		
		transform.localScale = Vector3.zero;
	}
	
	public void SwitchTilesTextureToElite()
	{
		
	}
}
