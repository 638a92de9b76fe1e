/*
 * A level-select slot that polls touch input on iPhone and Android, and mouse input elsewhere,
 * each frame. It casts a ray from the first Camera found, and when the ray hits this object it
 * tints the slot on press and runs an action on release. LevelName picks the action: change pack,
 * start or perform a level swap, reload the scene, save the level list, go back to the menu, or
 * launch the named level. The slot shares swap state and the parallel LevelsList/LevelsDecoType
 * lists with its LevelSelector.
 */
using UnityEngine;
using System.IO;

public class LevelSlot : MonoBehaviour {
	public LevelSelector Selector;
	public string LevelName;
	Camera theCamera;

	// Use this for initialization
	public void Start () {
	
	}
	
	// Update is called once per frame
	public void Update () {
		// Input is polled here rather than through Unity's OnMouse callbacks, so touch and mouse
		// both reach the two handlers below.
		DetectTouch();
	}
	
	void OnMouseDownTouch() {
		// The press tint (0.5, 0.5, 0.5) is the same value Color.gray gives on release.
		gameObject.renderer.material.color = new Color(0.5F,0.5F,0.5F);
	}
	void OnMouseUpTouch () {
		gameObject.renderer.material.color = Color.gray;
		
		// LevelName doubles as a command keyword; any name that matches no keyword falls through
		// to swap selection or to launching that level.
		if (LevelName == "PREV") {
			Selector.GotoPreviousPack();
		}
		else if (LevelName == "NEXT") {
			Selector.GotoNextPack();
		}
		else if (LevelName == "CHANGE") {
			// Both picks are cleared so the next two taps start a fresh pair.
			Selector.EnableChangeLevel(true);
			Selector.FirstLevelToChange = null;
			Selector.SecondLevelToChange = null;
		}
		else if (LevelName == "LIST") {
			StatsManager.SetSavedListData(false);
			
			Resources.UnloadUnusedAssets();
			Application.LoadLevel(Application.loadedLevel);
		}
		else if (LevelName == "SAVE") {
			string levelsListString = string.Empty;
			string filePath	= Application.dataPath + "/LevelsList.txt";
			
			// Each line is "name,type", with the type read from LevelsDecoType at the same index,
			// so that list must be at least as long as LevelsList. Two levels A and B give
			// "A,x\nB,y", with no trailing newline.
			for (int i = 0; i < Selector.LevelsList.Count; i++) {
				levelsListString += Selector.LevelsList[i] + "," + Selector.LevelsDecoType[i].ToString();
				
				if (i != Selector.LevelsList.Count - 1) {
					levelsListString += "\n";
				}
			}
			
			// Save into file
			if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
				Debug.Log("Saving to path: " + filePath);
				
				// FileMode.Create overwrites any existing file.
				var theFile = new FileStream(filePath, FileMode.Create);
				var streamWriter = new StreamWriter(theFile);
				
				streamWriter.Write(levelsListString);
				streamWriter.Close();
				theFile.Close();
			}
			
			// Save into prefs
			Debug.Log("Savin to prefs");
			StatsManager.SetLevelsListString(levelsListString);
		}
		else if (LevelName == "BACK") {
			// The selector's scene holds no GameManager (Awake destroys it), so one is made to go back.
			GameManager manager = ((GameObject) Instantiate(Selector.ManagerPrefab)).GetComponent<GameManager>();
			manager.StartCoroutine(manager.GoBackToMenu());
		}
		else if (Selector.LevelChange) {
			if (Selector.FirstLevelToChange == null) {
				Selector.FirstLevelToChange = this;
				gameObject.renderer.material.color = Color.gray;
			}
			else if (Selector.SecondLevelToChange == null) {
				Selector.SecondLevelToChange = this;
				gameObject.renderer.material.color = Color.gray;
				
				Selector.SwitchLevels();
			}
		}
		else if (!Selector.SwitchingLevelPacks) {
			GameObject newManager = (GameObject) Instantiate(Selector.ManagerPrefab);
			newManager.GetComponent<GameManager>().LevelsList = Selector.LevelsList;
			
			for (int i = 0; i < Selector.LevelsList.Count; i++) {
				if (Selector.LevelsList[i].Equals(LevelName)) {
					StatsManager.SetCurrentLevel(i);
					break;
				}
			}
			
			newManager.GetComponent<GameManager>().LoadLevel(true, false);
		}
	}

	void DetectTouch () {
		// Each touch is tested on its own: Began triggers the press handler and Ended the release
		// handler.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			foreach(Touch touch in Input.touches) {
				if(touch.phase == TouchPhase.Ended) {
					theCamera = (Camera)FindObjectOfType(typeof(Camera));
					Ray ray = theCamera.ScreenPointToRay (touch.position);
					RaycastHit hit;
					
					if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.gameObject == gameObject) {
						OnMouseUpTouch();
					}
				}
				else if (touch.phase == TouchPhase.Began) {
					theCamera = (Camera)FindObjectOfType(typeof(Camera));
					Ray ray = theCamera.ScreenPointToRay (touch.position);
					RaycastHit hit;
					
					if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.gameObject == gameObject) {
						OnMouseDownTouch();
					}
				}
			}
		}
		else {
			// Release is checked before press, so a frame with both runs only the release.
			if (Input.GetMouseButtonUp(0)) {
				theCamera = (Camera)FindObjectOfType(typeof(Camera));
				Ray ray = theCamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.gameObject == gameObject) {
					OnMouseUpTouch();
				}
			}
			else if (Input.GetMouseButtonDown(0)) {
				theCamera = (Camera)FindObjectOfType(typeof(Camera));
				Ray ray = theCamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.gameObject == gameObject) {
					OnMouseDownTouch();
				}
			}
		}
	}
}
