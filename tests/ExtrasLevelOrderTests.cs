/*
 * Exercises the level order tool: a selector that lays out slots for every level in pages. PREV
 * and NEXT page through them, CHANGE swaps two levels, SAVE stores the order, LIST returns to the
 * file's order and BACK leaves. BuildScene is registered as the LevelSelector scene, so Open and
 * Reload load it through Application.LoadLevel. It puts the six command slots on the camera and
 * hands the selector its prefabs and the levels file. Open also starts a fresh world and deletes
 * any LevelsList.txt before the first load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ExtrasLevelOrderTests
{
	Camera cam;

	// The level order tool's scene: camera with the command slots, the selector, and its slot, page and manager prefabs.
	void BuildScene()
	{
		cam = World.OrthoCamera(new Vector3(0, 3, -10), 7);
		GameObject slot = World.Prefab("LevelSlot", null, go =>
		{
			ExtrasKit.Box(go, 2);
			go.AddComponent<LevelSlot>();
			World.Child(go, "Name", null, typeof(MeshRenderer), typeof(TextMesh));
		});
		GameObject page = World.Prefab("LevelPack", null, go => { });
		GameObject manager = World.Prefab("GameManager", null, go =>
		{
			GameManager gm = go.AddComponent<GameManager>();
			World.Set(gm, "levels", World.Data("levels.txt"));
			World.Set(gm, "mainMenuLevel", "MainMenu");
			World.Set(gm, "isCutscene", true);   // no in-level menus: only the level loading part is used here
			GameObject plane = World.Child(go, "TransitionTexture", null, typeof(MeshRenderer), typeof(BoxCollider));
			plane.tag = "TransitionTexture";
			GameObject pointer = World.Child(World.Child(go, "TiltRig"), "Pointer");
			World.Set(pointer.AddComponent<CameraTiltController>(), "mainCamera", cam);
		});
		World.Build("LevelSelector", null, go =>
		{
			LevelSelector selector = go.AddComponent<LevelSelector>();
			string[] commands = { "PREV", "CHANGE", "SAVE", "LIST", "BACK", "NEXT" };
			for (int i = 0; i < commands.Length; i++)
			{
				// Command slots are camera children, so they move with it from page to page.
				GameObject button = World.Child(cam.gameObject, commands[i]);
				// They sit in a row 3 units apart, from PREV at x -7.5 to NEXT at 7.5.
				button.transform.localPosition = new Vector3(-7.5f + 3 * i, -6, 10);
				ExtrasKit.Box(button, 1);
				LevelSlot command = button.AddComponent<LevelSlot>();
				// A command is a LevelSlot whose LevelName is the command word, so Slot finds
				// commands and levels the same way.
				command.LevelName = commands[i];
				command.Selector = selector;
			}
			World.Set(selector, "levelslotPrefab", slot);
			World.Set(selector, "levelPackPrefab", page);
			World.Set(selector, "previousButton", cam.transform.Find("PREV").gameObject);
			World.Set(selector, "nextButton", cam.transform.Find("NEXT").gameObject);
			World.Set(selector, "changeButton", cam.transform.Find("CHANGE").gameObject);
			World.Set(selector, "cameraGameObject", cam.gameObject);
			World.Set(selector, "managerPrefab", manager);
			World.Set(selector, "levels", World.Data("levels.txt"));
		});
	}

	void Open()
	{
		World.Fresh();
		File.Delete(Path.Combine(Application.dataPath, "LevelsList.txt"));
		Engine.RegisterScene("LevelSelector", BuildScene);
		Reload();
	}

	void Reload()
	{
		Application.LoadLevel("LevelSelector");
		// Runs two frames after the load before any test looks at the scene.
		Engine.RunFrames(2);
	}

	static LevelSelector Selector { get { return (LevelSelector)Object.FindObjectOfType(typeof(LevelSelector)); } }

	static LevelSlot Slot(string name)
	{
		// Single throws on zero or several matches, so a missing or duplicate name fails the test.
		return Object.FindObjectsOfType(typeof(LevelSlot)).Cast<LevelSlot>().Single(s => s.LevelName == name);
	}

	void Tap(string name)
	{
		World.Tap(Slot(name).gameObject, cam);
	}

	[Fact]
	public void NextPageThenATapOnALevelLoadsItThroughGameManager()
	{
		Open();
		// 80 level slots plus the six command slots.
		Assert.Equal(80 + 6, Object.FindObjectsOfType(typeof(LevelSlot)).Length);
		// Each page holds 20 slots, and pages are 50 units apart in x. Level001 is at (-5,8),
		// Level020 at (5,-1), and Level021 opens the second page at x 45.
		Assert.Equal(new Vector3(-5, 8, 0), Slot("Level001").transform.position);
		Assert.Equal(new Vector3(5, -1, 0), Slot("Level020").transform.position);
		Assert.Equal(new Vector3(45, 8, 0), Slot("Level021").transform.position);
		Assert.Equal("Level021", Slot("Level021").GetComponentInChildren<TextMesh>().text);

		Tap("NEXT");
		Assert.True(Selector.SwitchingLevelPacks);
		Engine.RunSeconds(6f);
		Assert.False(Selector.SwitchingLevelPacks);
		// One page switch moves the camera from x 0 to 50.
		Assert.Equal(50f, cam.transform.position.x, 0);

		Tap("Level023");
		Assert.NotNull(Object.FindObjectOfType(typeof(GameManager)));
		// Loading goes through the GameManager spawned by the tap, waited for with a limit of 120.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Level023", 120));
		// GetCurrentLevel counts from zero, so Level023 gives 22.
		Assert.Equal(22, StatsManager.GetCurrentLevel());
	}

	[Fact]
	public void PagesStopAtBothEndsAndLevelTapsWaitForThePageToSettle()
	{
		Open();
		// PREV on the first page stays there, and a level tapped before the switch settles is not opened.
		Tap("PREV");
		Tap("Level001");
		Engine.RunSeconds(3f);
		Assert.Equal(0f, cam.transform.position.x, 1);
		Assert.Null(Object.FindObjectOfType(typeof(GameManager)));
		Assert.Equal("LevelSelector", Application.loadedLevelName);
		Tap("NEXT");
		Engine.RunSeconds(6f);
		Assert.Equal(50f, cam.transform.position.x, 0);
		// 80 levels at 20 per page make four pages, so no number of NEXT taps passes x 150.
		for (int i = 0; i < 6; i++) { Tap("NEXT"); Engine.RunSeconds(0.5f); }
		Engine.RunSeconds(6f);
		Assert.Equal(150f, cam.transform.position.x, 0);   // the fourth page (full) is the last
	}

	[Fact]
	public void ChangeSwapsTwoLevelsSaveStoresTheOrderAndListReloadsTheFile()
	{
		Open();
		Tap("CHANGE");
		Assert.True(Selector.LevelChange);
		LevelSlot first = Slot("Level001"), second = Slot("Level003");
		Tap("Level001");
		Tap("Level003");
		// Two level taps after CHANGE complete one swap and leave change mode.
		Assert.False(Selector.LevelChange);
		Assert.Equal("Level003", first.GetComponentInChildren<TextMesh>().text);
		// Names move between slots: the first slot now shows Level003, and the third slot object
		// holds Level001.
		Assert.Equal("Level001", second.LevelName);
		Assert.Equal(new[] { "Level003", "Level002", "Level001" }, Selector.LevelsList.Take(3));
		Assert.Null(Object.FindObjectOfType(typeof(GameManager)));

		Tap("SAVE");
		// Saved data is one name,world line per level, joined by newlines, with nothing after
		// Level080.
		Assert.StartsWith("Level003,Eden\nLevel002,Eden\nLevel001,Eden\nLevel004,Eden\n", StatsManager.GetSavedListData());
		Assert.EndsWith("Level080,Center", StatsManager.GetSavedListData());
		Assert.True(StatsManager.IsSavedLevelListData());
		Assert.False(File.Exists(Path.Combine(Application.dataPath, "LevelsList.txt")));   // the file is written only off the phone

		// The saved order survives a reload; LIST goes back to the file's order.
		Reload();
		// The saved order is used on reload, so Level003 takes the first page's first position.
		Assert.Equal("Level003", Selector.LevelsList[0]);
		Assert.Equal(80, Selector.LevelsList.Count);
		Assert.Equal(new Vector3(-5, 8, 0), Slot("Level003").transform.position);
		Tap("LIST");
		// LIST clears the saved data and rebuilds from the file over the following frames.
		Engine.RunFrames(2);
		Assert.False(StatsManager.IsSavedLevelListData());
		Assert.Equal("Level001", Selector.LevelsList[0]);
	}

	[Fact]
	public void BackReturnsToTheMainMenu()
	{
		Open();
		Tap("BACK");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu", 120));
	}
}
