/*
 * Builds the level order from a text asset and finds the loaded scene's place in it. It then
 * dresses the scene and moves between scenes. Awake parses the lines into three parallel lists
 * (load name, plain name, decoration type) and records the current index and pack in StatsManager.
 * It then starts the fade-out of the transition plane, and, unless this is a cutscene, retextures
 * the scene and starts music for that index. Start builds and links the in-game menus under the
 * main camera. LoadLevel advances StatsManager's index and runs the coroutines that cover the
 * screen and load the next scene, the outro or the menu. All coroutines use the transition plane
 * that Awake finds, so Awake must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Scene name that GoBackToMenu loads.
	/// </summary>
	[SerializeField] private string mainMenuLevel = string.Empty;

	// levels
	private int myLevel = -1;
	/// <summary>
	/// Index of the loaded scene among the level lines, set in Awake. It stays -1 when the scene is
	/// not listed. Setting it does not update StatsManager.
	/// </summary>
	public int CurrentLevel {
		get { return myLevel; }
		set { myLevel = value; }
	}

	/// <summary>
	/// Scene to load for each level index. An entry differs from linearLevels when its line has a
	/// third field.
	/// </summary>
	private List<string> levelsList = new List<string>();
	public List<string> LevelsList {
		get { return levelsList; }
		set { levelsList = value; }
	}
	
	/// <summary>
	/// First field of every level line, in file order. It has the same count as levelsList.
	/// </summary>
	private List<string> linearLevels = new List<string>();
	public List<string> LinearLevelsList {
		get { return linearLevels; }
		set {linearLevels = value; }
	}

	/// <summary>
	/// One entry per level line, parallel to levelsList. ChangeDecorations indexes it with
	/// StatsManager's current level, and LoadLevel reads its last entry.
	/// </summary>
	private List<LevelDecoType> levelsDecoType = new List<LevelDecoType>();
	
	public List<LevelDecoType> LevelsDecoType {
		get { return levelsDecoType; }
		set {levelsDecoType = value; }
	}
	// GUI prefabs
	[SerializeField] private TextAsset levels;
	/// <summary>
	/// When true, Awake reloads the levelsList entry at StatsManager's current index through the
	/// delayed LoadLevel path.
	/// </summary>
	[SerializeField] private bool startLevelsOnAwake = false;
	//
	[SerializeField] private GameObject pauseGUIPrefab;
	[SerializeField] private GameObject pauseSimpleGUIPrefab;
	[SerializeField] private GameObject winGUIPrefab;
	[SerializeField] private GameObject optionsGUIPrefab;

	// Deco Types Textures
	[SerializeField] private Texture2D mineTiles;
	[SerializeField] private GameObject mineBGK;
	[SerializeField] private Texture2D mineGrass;
	//
	[SerializeField] private Texture2D edenTiles;
	[SerializeField] private GameObject edenBGK;
	[SerializeField] private Texture2D edenGrass;
	//
	[SerializeField] private Texture2D caveTiles;
	[SerializeField] private GameObject caveBGK;
	[SerializeField] private Texture2D caveGrass;
	//
	[SerializeField] private Texture2D psychoTiles;
	[SerializeField] private GameObject psychoBGK;
	[SerializeField] private Texture2D psychoGrass;
	//
	[SerializeField] private Texture2D darkTiles;
	[SerializeField] private GameObject darkBGK;
	[SerializeField] private Texture2D darkGrass;
	//
	[SerializeField] private Texture2D centerTiles;
	[SerializeField] private GameObject centerBGK;
	[SerializeField] private Texture2D centerGrass;
	//
	[SerializeField] private Texture2D mantleTiles;
	[SerializeField] private GameObject mantleBGK;
	[SerializeField] private Texture2D mantleGrass;

	/// <summary>
	/// Child named TransitionTexture. Its collider blocks input and its renderer covers the screen
	/// while a transition runs.
	/// </summary>
	private GameObject transistionPlane = null;

	//Cutscenes
	[SerializeField] private bool isCutscene = false;
	/// <summary>
	/// Fade duration HidePlane uses in cutscenes.
	/// </summary>
	[SerializeField] private float cutsceneFadeTime = 3f;
	[SerializeField] private float cutsceneFadeWait = 2f;
	
	/// <summary>
	/// Each line is either a pack separator or a comma-separated level line (name, optional
	/// decoration type, optional alternate scene). Levels before the first separator get pack -1.
	/// Example: lines "-", "A", "B", "-", "C" make C pack 1, level index 2.
	/// </summary>
	public void Awake() {
		// get levels
		string myLine = string.Empty;
		StringReader theReader = null;
		theReader = new StringReader(levels.text);

		// read first line
		myLine = theReader.ReadLine();

		myLevel = -1;
		int levelCounter = 0;
		int packNumberCounter = -1;
		while(myLine != null) {
			// Any hyphen anywhere marks a separator, so a level name containing '-' would be
			// counted as a separator and never added.
			if(myLine.Contains("-")) {
				packNumberCounter++;

				// read next line
				myLine = theReader.ReadLine();

			} else {
				string[] fields = myLine.Split(new char[]{ ',' });

				string levelName = fields[0];
				if(fields.Length > 1) {
					// Enum.Parse is case-sensitive and throws if the field is not a LevelDecoType
					// name, which stops Awake before the plane or decorations are set up.
					levelsDecoType.Add((LevelDecoType)System.Enum.Parse(typeof(LevelDecoType), fields[1]));
				} else {
					levelsDecoType.Add(LevelDecoType.Mine);
				}
				
				// The pack and index come from counters at this point in the file. This also
				// unlocks the current scene, so reaching it directly marks it open.
				if(Application.loadedLevelName == levelName) {
					StatsManager.SetCurrentLevelPackToShow("Pack" + packNumberCounter);
					StatsManager.SetCurrentLevelPackNumber(packNumberCounter);
					myLevel = levelCounter;
					StatsManager.SetLevelLocked(Application.loadedLevelName, false);
				}
				levelCounter++;
                
				// The third field replaces the name, unless the loaded scene is the level itself
				// or that third scene. Example: "L70,Dark,E" stores "E" while playing L10, but
				// stores "L70" while in L70 or E.
				if(fields.Length > 2 && Application.loadedLevelName != fields[2] && Application.loadedLevelName != levelName) { // is ending level
					levelsList.Add(fields[2]);
				} else {
					levelsList.Add(levelName);
				}

				linearLevels.Add(levelName);

				// read next line
				myLine = theReader.ReadLine();
			}
		}

		// If the scene was not found, StatsManager keeps its previous index, and ChangeDecorations
		// then uses that index.
		if(myLevel != -1) {
			StatsManager.SetCurrentLevel(myLevel);
		}

		// search for fade plane
		transistionPlane = transform.FindChild("TransitionTexture").gameObject;

		// reset camera
		GetComponentInChildren<CameraTiltController>().ResetCamera();

		// hide it
		StartCoroutine(HidePlane());

		// Cutscenes still reset the camera and fade in, but skip decoration and the auto-start.
		if(isCutscene == true) {
			return;
		}

		ChangeDecorations();

		if(startLevelsOnAwake == true) {
			LoadLevel(false, false);
		}
	}

	/// <summary>
	/// Picks textures, music and a background from levelsDecoType at StatsManager's current index,
	/// not myLevel. An index at or past the list count throws. Elite reuses the cave, dark and
	/// mantle assets with the grey shader, and sets "_GrayColor" to black on walls and grass.
	/// </summary>
	private void ChangeDecorations() {
		foreach(GameObject wall in GameObject.FindGameObjectsWithTag("Wall")) {
			// Walls on the GUI layer keep their texture. Walls without a MeshRenderer are skipped.
			if(LayerMask.LayerToName(wall.layer) == "GUI") {
				continue;
			}
			if(wall.GetComponent<MeshRenderer>() != null) {
				switch(levelsDecoType[StatsManager.GetCurrentLevel()]) {
				case LevelDecoType.Mine:
					wall.GetComponent<MeshRenderer>().material.mainTexture = mineTiles;
					break;
				case LevelDecoType.Eden:
					wall.GetComponent<MeshRenderer>().material.mainTexture = edenTiles;
					break;
				case LevelDecoType.Cave:
					wall.GetComponent<MeshRenderer>().material.mainTexture = caveTiles;
					break;
				case LevelDecoType.Psycho:
					wall.GetComponent<MeshRenderer>().material.mainTexture = psychoTiles;
					break;
				case LevelDecoType.Dark:
					wall.GetComponent<MeshRenderer>().material.mainTexture = darkTiles;
					break;
				case LevelDecoType.Center:
					wall.GetComponent<MeshRenderer>().material.mainTexture = centerTiles;
					break;
				case LevelDecoType.Mantle:
					wall.GetComponent<MeshRenderer>().material.mainTexture = mantleTiles;
					break;
				case LevelDecoType.Elite:
					wall.GetComponent<MeshRenderer>().material.mainTexture = caveTiles;
					wall.GetComponent<MeshRenderer>().material.shader = Shader.Find("RGB -> Grey Texture");
					wall.GetComponent<MeshRenderer>().material.SetColor("_GrayColor", Color.black);
					break;
				}
			}
		}

		// instance bgk
		switch(levelsDecoType[StatsManager.GetCurrentLevel()]) {
		case LevelDecoType.Mine:
				MusicManager.PlayMusic(MusicType.Mine);
				Instantiate(mineBGK);
				break;
			case LevelDecoType.Eden:
				MusicManager.PlayMusic(MusicType.Eden);
				Instantiate(edenBGK);
				break;
			case LevelDecoType.Cave:
				MusicManager.PlayMusic(MusicType.Cave);
				Instantiate(caveBGK);
				break;
			case LevelDecoType.Psycho:
				MusicManager.PlayMusic(MusicType.Psycho);
				Instantiate(psychoBGK);
				break;
			case LevelDecoType.Dark:
				MusicManager.PlayMusic(MusicType.Dark);
				Instantiate(darkBGK);
				break;
			case LevelDecoType.Center:
				MusicManager.PlayMusic(MusicType.Center);
				Instantiate(centerBGK);
				break;
			case LevelDecoType.Mantle:
				MusicManager.PlayMusic(MusicType.Mantle);
				Instantiate(mantleBGK);
				break;
			// Elite plays the Dark music and greys the first Renderer found in the dark background
			// copy.
			case LevelDecoType.Elite:
				MusicManager.PlayMusic(MusicType.Dark);
				GameObject bgkElite = (GameObject)Instantiate(darkBGK);
				bgkElite.GetComponentInChildren<Renderer>().material.shader = Shader.Find("RGB -> Grey Texture");
				break;
		}

		// change grass
		foreach(GameObject grass in GameObject.FindGameObjectsWithTag("Grass")) {
			switch(levelsDecoType[StatsManager.GetCurrentLevel()]) {
			case LevelDecoType.Mine:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = mineGrass;
				break;
			case LevelDecoType.Eden:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = edenGrass;
				break;
			case LevelDecoType.Cave:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = caveGrass;
				break;
			case LevelDecoType.Psycho:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = psychoGrass;
				break;
			case LevelDecoType.Dark:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = darkGrass;
				break;
			case LevelDecoType.Center:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = centerGrass;
				break;
			case LevelDecoType.Mantle:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = mantleGrass;
				break;
			case LevelDecoType.Elite:
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = mantleGrass;
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.shader = Shader.Find("RGB -> Grey Texture");
				grass.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor("_GrayColor", Color.black);
				break;
			}
		}

		// change Doors and Buttons
		foreach(DoorEntrance door in FindObjectsOfType(typeof(DoorEntrance))) {
			if(levelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
				door.SwitchTextureToElite();
			} else {
				door.SwitchTextureToNormal();
			}
		}

		// change Doors and Buttons
		foreach(DoorExit door in FindObjectsOfType(typeof(DoorExit))) {
			if(levelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
				door.SwitchTextureToElite();
			} else {
				door.SwitchTextureToNormal();
			}
		}

		foreach(GameButton gameButton in FindObjectsOfType(typeof(GameButton))) {
			if(levelsDecoType[StatsManager.GetCurrentLevel()] == LevelDecoType.Elite) {
				gameButton.SwitchTextureToElite();
			} else {
				gameButton.SwitchTextureToNormal();
			}
		}
	}

	/// <summary>
	/// Only non-cutscene scenes get the menus. Each copy is placed at its own x offset and parented
	/// to the main camera. Stripping "(Clone)" lets the name checks below match these copies.
	/// </summary>
	public void Start() {
		if(!isCutscene) {
			// move all menu sections to mine
			GameObject pauseGUI = (GameObject)Instantiate(pauseGUIPrefab, new Vector3(100, 0, 0), Quaternion.identity);
			pauseGUI.name = pauseGUI.name.Replace("(Clone)", string.Empty);
			pauseGUI.transform.parent = Camera.main.gameObject.transform;

			GameObject pauseSimpleGUI = (GameObject)Instantiate(pauseSimpleGUIPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			pauseSimpleGUI.name = pauseSimpleGUI.name.Replace("(Clone)", string.Empty);
			pauseSimpleGUI.transform.parent = Camera.main.gameObject.transform;

			GameObject winGUI = (GameObject)Instantiate(winGUIPrefab, new Vector3(1000, 0, 0), Quaternion.identity);
			winGUI.name = winGUI.name.Replace("(Clone)", string.Empty);
			winGUI.transform.parent = Camera.main.gameObject.transform;

			GameObject optionsGUI = (GameObject)Instantiate(optionsGUIPrefab, new Vector3(1000, 0, 0), Quaternion.identity);
			optionsGUI.name = optionsGUI.name.Replace("(Clone)", string.Empty);
			optionsGUI.transform.parent = Camera.main.gameObject.transform;

			// set level
			pauseGUI.GetComponent<PauseGUI>().SetLevel(myLevel + 1);
			winGUI.GetComponentInChildren<PauseGUI>().SetLevel(myLevel + 1);

			// set gotos
			pauseSimpleGUI.GetComponentInChildren<ButtonGotoMenuSection>().MenuSectionToGo = pauseGUI;
			pauseGUI.GetComponent<PauseGUI>().ContinueButton.MenuSectionToGo = pauseSimpleGUI;
			pauseGUI.GetComponent<PauseGUI>().OptionsButton.MenuSectionToGo = optionsGUI;
			optionsGUI.transform.FindChild("BackButton").GetComponent<ButtonGotoMenuSection>().MenuSectionToGo = pauseGUI;
		}

		// Scales every MenuSection object except WinGUI by orthographicSize/9 and sets y to minus
		// that ratio. Example: size 4.5 gives scale 0.5 and y -0.5.
		GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
		foreach(GameObject anyMenuSection in menuSections) {
			if(anyMenuSection.name != "WinGUI") {
				anyMenuSection.transform.localScale = Vector3.one * Camera.mainCamera.orthographicSize / 9;
				anyMenuSection.transform.position = new Vector3(anyMenuSection.transform.position.x, -(Camera.mainCamera.orthographicSize/9), anyMenuSection.transform.position.z);
			}
			if(anyMenuSection.name == "PauseSimpleGUI") {
				// Puts the pause button 7.5% across and 90% up the screen, at depth 100.
				anyMenuSection.transform.Find("PauseMenuButton").position =  Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth * 0.075f, Camera.main.pixelHeight * 0.9f, 100f));
			}
			if(anyMenuSection.name == "OptionsGameGUI") {
				// Each options child gets the world x of the screen centre as its local x, and its
				// local y is raised by one.
				var optionsPosition= Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth/2, Camera.main.pixelHeight/2, 100f));
				foreach(Transform child in anyMenuSection.transform) {
					var childPosition = child.localPosition;
					childPosition.x = optionsPosition.x;
					childPosition.y += 1;
					child.localPosition = childPosition;
				}
			}
		}
	}
	
	/// <summary>
	/// StopAllCoroutines also ends a running HidePlane or earlier load on this component. With
	/// nextLevel, the index is stored before the bounds check. Example: 10 levels at index 9
	/// becomes 10, 10 &gt;= 10, so it goes to the outro, or to the menu when the last listed type
	/// is Elite.
	/// </summary>
	public void LoadLevel(bool immediate, bool nextLevel) {
		StopAllCoroutines();

		if(nextLevel) {
			StatsManager.SetCurrentLevel(StatsManager.GetCurrentLevel() + 1);
			if(StatsManager.GetCurrentLevel() >= LevelsList.Count) {
				if(levelsDecoType[levelsDecoType.Count - 1] != LevelDecoType.Elite) {
					StartCoroutine(LoadOutro());
				} else {
					StartCoroutine(GoBackToMenu());
				}
				return;
			}
		}
		StartCoroutine(LoadLevelCoroutine(immediate));
	}

	/// <summary>
	/// Resets the tagged TransitionTexture object to a transparent grey, then fades the plane to
	/// opaque over one second. The scene loads at 0.99 s, just before the fade ends.
	/// </summary>
	public IEnumerator GoBackToMenu() {
		transistionPlane.collider.enabled = true;
		transistionPlane.renderer.enabled = true;
		GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.0f);
		iTween.FadeTo(transistionPlane, 1, 1f);
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.99f);
		Application.LoadLevel(mainMenuLevel);
		yield return 0;
	}

	/// <summary>
	/// Turns the plane on so the first frame is covered and input is blocked. It then fades it to
	/// clear, and turns it off after 1 s. In cutscenes the fade takes cutsceneFadeTime, so with 3 s
	/// the renderer goes off before the fade finishes.
	/// </summary>
	private IEnumerator HidePlane() {
		transistionPlane.renderer.enabled = true;
		transistionPlane.collider.enabled = true;

		yield return new WaitForEndOfFrame();
		if(!isCutscene) {
			iTween.FadeTo(transistionPlane, 0f, 1f);
			yield return new WaitForSeconds(1f);
		} else {
			iTween.FadeTo(transistionPlane, 0f, cutsceneFadeTime);
			yield return new WaitForSeconds(1f);
		}

		transistionPlane.renderer.enabled = false;
		transistionPlane.collider.enabled = false;
	}

	/// <summary>
	/// Immediate waits one frame, then shows the plane. The delayed path blocks input at once and
	/// shows the plane after 2 s. Both load after another 0.99 s. Leaving a listed cutscene loads
	/// the next level only if AllObtainedMedals is at least that cutscene's threshold, otherwise
	/// "NeedMoreMedals".
	/// </summary>
	private IEnumerator LoadLevelCoroutine(bool immediate) {
		if(immediate) {
			yield return new WaitForEndOfFrame();
			transistionPlane.collider.enabled = true;
			transistionPlane.renderer.enabled = true;
			Resources.UnloadUnusedAssets();
			yield return new WaitForSeconds(0.99f);

			// Cutscene_2 checks Eden, Cutscene_3 Caves, Cutscene_4 Mines, Cutscene_4b Aqua,
			// Cutscene_5 Psycho, and Cutscene_6 Dark.
			if(Application.loadedLevelName == "Cutscene_2") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsEden) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_3") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsCaves) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_4") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsMines) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_4b") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsAqua) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_5") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsPsycho) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_6") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsDark) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else { // any other level
				// Loads whatever levelsList holds at StatsManager's index, which may be a
				// third-field substitute.
				Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
			}

			yield return 0;
		} else {
			// Same medal routing as the immediate branch, after a longer wait.
			transistionPlane.collider.enabled = true;
			yield return new WaitForSeconds(2f);
			transistionPlane.renderer.enabled = true;
			Resources.UnloadUnusedAssets();
			yield return new WaitForSeconds(0.99f);

			if(Application.loadedLevelName == "Cutscene_2") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsEden) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_3") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsCaves) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_4") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsMines) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_4b") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsAqua) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_5") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsPsycho) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			} else if(Application.loadedLevelName == "Cutscene_6") {
				if(StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsDark) {
					Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
				} else {
					Application.LoadLevel("NeedMoreMedals");
				}

			}else { // any other level
				Application.LoadLevel(LevelsList[StatsManager.GetCurrentLevel()]);
			}

			yield return 0;
		}
	}

	/// <summary>
	/// Like the delayed load, but fades the plane to opaque and always ends in Cutscene_Outro.
	/// </summary>
	private IEnumerator LoadOutro() {
		transistionPlane.collider.enabled = true;
		yield return new WaitForSeconds(2f);
		transistionPlane.renderer.enabled = true;
		iTween.FadeTo(transistionPlane, 1, 1f);
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.99f);
		Application.LoadLevel("Cutscene_Outro");
		yield return 0;
	}

	/// <summary>
	/// Does nothing on the last index. Otherwise it unlocks the next levelsList entry. When that
	/// entry is a gate cutscene, it also unlocks the fixed first level behind it. Example: a next
	/// entry of "Cutscene_4b" unlocks both "Level051" and "Cutscene_4b".
	/// </summary>
	public void UnlockNextLevel() {
		if(StatsManager.GetCurrentLevel() + 1 < levelsList.Count) {
			if(levelsList[StatsManager.GetCurrentLevel() + 1] == "Cutscene_2") {
				StatsManager.SetLevelLocked("Level021", false);
			}

			if(levelsList[StatsManager.GetCurrentLevel() + 1] == "Cutscene_3") {
				StatsManager.SetLevelLocked("Level031", false);
			}

			if(levelsList[StatsManager.GetCurrentLevel() + 1] == "Cutscene_4") {
				StatsManager.SetLevelLocked("Level041", false);
			}

			if(levelsList[StatsManager.GetCurrentLevel() + 1] == "Cutscene_4b") {
				StatsManager.SetLevelLocked("Level051", false);
			}

			if(levelsList[StatsManager.GetCurrentLevel() + 1] == "Cutscene_5") {
				StatsManager.SetLevelLocked("Level061", false);
			}

			if(levelsList[StatsManager.GetCurrentLevel() + 1] == "Cutscene_6") {
				StatsManager.SetLevelLocked("Level071", false);
			}

			StatsManager.SetLevelLocked(levelsList[StatsManager.GetCurrentLevel() + 1], false);
		}
	}
}
