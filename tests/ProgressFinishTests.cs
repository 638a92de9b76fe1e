using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// Builds what a level scene holds for the progress jobs: camera, game manager with its menu
/// prefabs and transition plane, entrance and exit doors, floor, a coin, the hero prefab.
public static class ProgressScene
{
	/// <summary>
	/// Tag and parent are optional; components are added in the order given.
	/// </summary>
	public static GameObject Part(string name, Transform parent, string tag = null, params Type[] comps)
	{
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in comps) go.AddComponent(t);
		return go;
	}

	public static TextMesh Text(string name, Transform parent)
	{
		return Part(name, parent, null, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
	}

	/// A tappable button: mesh, box collider and the given button component.
	public static T Button<T>(string name, Transform parent, Vector3 localPos) where T : Component
	{
		// The local position is set after parenting, so it is relative to the parent when one is
		// given.
		GameObject go = Part(name, parent, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(T));
		go.transform.localPosition = localPos;
		return go.GetComponent<T>();
	}

	public static AudioClip Clip(string name) { return new AudioClip(name, 0.5f); }

	// The level list holder.
	public static void LevelPacks()
	{
		// The level-pack manager reads levels.txt.
		World.Build("LevelPacks", null, go => World.Set(go.AddComponent<LevelPackManager>(), "levelList", World.Data("levels.txt")));
	}

	public static Camera MakeCamera() { return World.OrthoCamera(new Vector3(0f, 1f, -10f), 5f); }

	/// The game manager with its transition plane and tilt rig, built inactive so fields are
	/// there before Awake; the caller activates it.
	public static GameManager MakeGameManager(Camera cam, bool cutscene)
	{
		GameObject root = new GameObject("GameManager");
		root.SetActive(false);
		GameManager gm = root.AddComponent<GameManager>();
		World.Set(gm, "levels", World.Data("levels.txt"));
		World.Set(gm, "mainMenuLevel", "MainMenu");
		World.Set(gm, "isCutscene", cutscene);
		// The transition plane is placed at local z 5 under the manager.
		GameObject plane = Part("TransitionTexture", root.transform, "TransitionTexture", typeof(MeshRenderer), typeof(BoxCollider));
		plane.transform.localPosition = new Vector3(0f, 0f, 5f);
		GameObject rig = Part("TiltRig", root.transform, null, typeof(MeshRenderer));
		CameraTiltController tilt = Part("Pointer", rig.transform, null, typeof(MeshRenderer), typeof(CameraTiltController)).GetComponent<CameraTiltController>();
		World.Set(tilt, "mainCamera", cam);
		// Cutscenes get none of these. A level gets one backdrop prefab shared by all seven theme
		// fields, plus the four menu prefabs.
		if (!cutscene)
		{
			GameObject bgk = World.Prefab(World.Root("Backdrop"));
			Part("Picture", bgk.transform, null, typeof(MeshRenderer));
			foreach (string f in new[] { "mineBGK", "edenBGK", "caveBGK", "psychoBGK", "darkBGK", "centerBGK", "mantleBGK" })
				World.Set(gm, f, bgk);
			World.Set(gm, "pauseGUIPrefab", PausePrefab());
			World.Set(gm, "pauseSimpleGUIPrefab", MenuPrefab("PauseSimpleGUI", "PauseMenuButton"));
			World.Set(gm, "optionsGUIPrefab", MenuPrefab("OptionsGameGUI", "BackButton"));
			World.Set(gm, "winGUIPrefab", WinPrefab());
		}
		return gm;
	}

	static GameObject MenuPrefab(string name, string button)
	{
		GameObject root = World.Root(name, "MenuSection");
		Part(button, root.transform, null, typeof(ButtonGotoMenuSection));
		return World.Prefab(root);
	}

	static GameObject PausePrefab()
	{
		GameObject root = World.Root("PauseGUI", "MenuSection");
		PauseGUI pause = root.AddComponent<PauseGUI>();
		// The pause buttons have no targets set here.
		pause.ContinueButton = Part("Continue", root.transform, null, typeof(ButtonGotoMenuSection)).GetComponent<ButtonGotoMenuSection>();
		pause.OptionsButton = Part("Options", root.transform, null, typeof(ButtonGotoMenuSection)).GetComponent<ButtonGotoMenuSection>();
		World.Set(pause, "levelText", Text("Level", root.transform));
		return World.Prefab(root);
	}

	/// The win menu: counters, trophies, and the next / replay / menu buttons in front of it.
	static GameObject WinPrefab()
	{
		GameObject root = World.Root("WinGUI", "MenuSection");
		WinGUI win = root.AddComponent<WinGUI>();
		Transform gui = Part("GUI", root.transform).transform;
		PauseGUI level = Part("LevelTitle", gui).AddComponent<PauseGUI>();
		World.Set(level, "levelText", Text("Level", gui));
		Transform score = Part("Score", gui).transform;
		World.Set(win, "levelScoreText", Text("ScoreText", score));
		World.Set(win, "timeAmount", Text("Time", gui));
		World.Set(win, "bestTimeAmount", Text("BestTime", gui));
		Transform coins = Part("Coins", gui, null, typeof(MeshRenderer)).transform;
		World.Set(win, "coinsAmount", Text("CoinsText", coins));
		World.Set(win, "totalLevelCoinsAmount", Text("TotalCoins", coins));
		// Each medal gets a score text, a trophy and a background, named from the medal; for
		// example, goldScore is the text the finish test reads for its colour.
		foreach (string medal in new[] { "bronze", "silver", "gold" })
		{
			World.Set(win, medal + "TrophyScore", Text(medal + "Score", gui));
			World.Set(win, medal + "Trophy", Part(medal, gui, null, typeof(MeshRenderer)));
			World.Set(win, medal + "TrophyBGK", Part(medal + "BGK", gui, null, typeof(MeshRenderer)));
		}
		World.Set(win, "unlockedGoldTrophy", new Texture2D(1, 1));
		World.Set(win, "unlockedSilverTrophy", new Texture2D(1, 1));
		World.Set(win, "unlockedBronzeTrophy", new Texture2D(1, 1));
		Transform star = Part("BigCoin", gui).transform;
		GameObject starModel = Part("Star", star, null, typeof(MeshRenderer));
		// The star model's renderer starts hidden.
		starModel.renderer.enabled = false;
		World.Set(win, "startGameObject", starModel);
		World.Set(win, "dingStarSounds", new[] { Clip("ding1"), Clip("ding2") });
		World.Set(win, "popoutSound", Clip("popout"));
		World.Set(win, "coinsSound", Clip("coins"));
		World.Set(win, "timeSound", Clip("time"));
		World.Set(win, "totalStarsSound", Clip("stars"));
		World.Set(win, "useDataFileSaving", true);
		// Each of the three nag fields gets its own copy of the notice; the unlock test expects
		// three menu sections named NagScreen.
		foreach (string f in new[] { "NagScreenUnlockMoreLevelsPrefab", "NagScreenUnlockMoreLevelsPrefabMenu", "NagScreenUnlockMoreLevelsPrefabReplay" })
			World.Set(win, f, NagPrefab());
		// Next, replay and menu are the win menu's own buttons; the tests find packs and store by
		// name.
		win.ContinueButton = Action("NextButton", gui, LoadLevelAction.LoadNextLevel, new Vector3(6f, -6f, -6f));
		win.ReplayButton = Action("ReplayButton", gui, LoadLevelAction.ReloadLevel, new Vector3(0f, -6f, -6f));
		win.MainMenuButton = Action("MenuButton", gui, LoadLevelAction.LoadMainMenu, new Vector3(-6f, -6f, -6f));
		Action("PacksButton", gui, LoadLevelAction.LoadMainMenuOnLevelSelect, new Vector3(-6f, 3f, -6f));
		Action("StoreButton", gui, LoadLevelAction.LoadMainMenuOnStore, new Vector3(6f, 3f, -6f));
		return World.Prefab(root);
	}

	/// The theme-unlocked notice, one hidden child per theme.
	static GameObject NagPrefab()
	{
		GameObject root = World.Root("Nag", "MenuSection");
		foreach (string theme in new[] { "theme_caves", "theme_mines", "theme_aqua", "theme_physcho", "theme_dark", "theme_center" })
			Part(theme, root.transform).SetActive(false);
		return World.Prefab(root);
	}

	static GameObject Action(string name, Transform parent, LoadLevelAction action, Vector3 pos)
	{
		ButtonDoLevelAction b = Button<ButtonDoLevelAction>(name, parent, pos);
		World.Set(b, "action", action);
		// Each action button also carries a disabled ButtonGotoMenuSection; the unlock test
		// expects Next's level action to be disabled and its goto to point at the notice.
		b.gameObject.AddComponent<ButtonGotoMenuSection>().enabled = false;
		b.transform.localScale = Vector3.one * 2f;
		return b.gameObject;
	}

	/// The hero prefab: rigidbody, capsule, animated model, head mount and speech bubble.
	public static GameObject HeroPrefab()
	{
		// The pumpkin head prefab is made before the hero; the capsule is 1.6 high with radius
		// 0.4.
		GameObject head = World.Prefab(World.Root("Pumpkin"));
		GameObject hero = World.Root("Hero", "Player");
		hero.AddComponent<Rigidbody>();
		CapsuleCollider capsule = hero.AddComponent<CapsuleCollider>();
		capsule.height = 1.6f;
		capsule.radius = 0.4f;
		Player player = hero.AddComponent<Player>();
		Part("Model", hero.transform, null, typeof(Animation), typeof(SkinnedMeshRenderer));
		World.Set(player, "headTranformReference", Part("HeadMount", hero.transform).transform);
		GameObject bubble = Part("SpeechBubble", hero.transform);
		Text("BubbleText", bubble.transform);
		World.Set(player, "speechBubble", bubble);
		World.Set(player, "pumpkinHeadPrefab", head);
		// Only the door sound is a single clip; each array field gets one clip named after the
		// field.
		World.Set(player, "openDoorSound", Clip("door"));
		foreach (string f in new[] { "jumpSound", "touchGroundSounds", "stickySounds", "oneStarVictorySounds", "twoStarsVictorySounds",
			"threeStarsVictorySounds", "fourStarsVictorySounds", "levelArriveSounds", "slideSounds", "takeItemSounds" })
			World.Set(player, f, new[] { Clip(f) });
		return World.Prefab(hero);
	}

	/// A door model with an animation and a skinned mesh for its texture.
	static void DoorModel(Transform parent)
	{
		Part("Door", parent, null, typeof(Animation), typeof(SkinnedMeshRenderer));
	}

	/// The whole level: floor, an entrance above the exit door whose Finish trigger the hero
	/// falls into, a coin and maybe a big coin (on the way down or aside), high scores, audio and
	/// level-pack managers, game manager.
	public static GameManager Level(int bestTime, bool coinOnPath = false, bool bigCoin = false, string levels = "levels.txt")
	{
		Camera cam = MakeCamera();
		World.Make("AudioManager", null, typeof(AudioManager));
		LevelPacks();
		HighScores scores = World.Make("HighScores", null, typeof(HighScores)).GetComponent<HighScores>();
		scores.BestTime = bestTime;
		scores.BigCoinBonus = 100;

		// With its centre at y -0.5 and a height of 1, the floor's top is at y 0; its size comes
		// from scale, unlike PlayLevel.Wall.
		GameObject floor = Part("Floor", null, "Wall", typeof(MeshRenderer), typeof(BoxCollider));
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		floor.transform.localScale = new Vector3(20f, 1f, 2f);

		// Both doors share the -90 degree turn about X. The entrance at (0, 3.15, 0) is straight
		// above the exit at (0, 0.8, 0), so the spawned hero falls onto the exit.
		Quaternion doorRotation = Quaternion.Euler(-90f, 0f, 0f);
		GameObject entrance = World.Root("Entrance");
		entrance.transform.position = new Vector3(0f, 3.15f, 0f);
		entrance.transform.rotation = doorRotation;
		World.Set(entrance.AddComponent<DoorEntrance>(), "playerGameObjectToSpawn", HeroPrefab());
		DoorModel(entrance.transform);
		entrance.SetActive(true);

		GameObject exit = Part("Exit", null, null, typeof(DoorExit));
		exit.transform.position = new Vector3(0f, 0.8f, 0f);
		exit.transform.rotation = doorRotation;
		DoorModel(exit.transform);
		// The Finish trigger sits at the exit's own origin.
		GameObject finish = Part("Finish", exit.transform, "Finish", typeof(BoxCollider));
		finish.transform.localPosition = Vector3.zero;
		finish.transform.localRotation = Quaternion.identity;
		finish.collider.isTrigger = true;
		DoorModel(finish.transform);

		// On the path, the coin at y 2.2 lies between entrance and exit, so the falling hero takes
		// it; otherwise it waits at x 6, out of reach. The big coin at y 1.8 is always on the
		// path.
		Item(ItemType.Coin, coinOnPath ? new Vector3(0f, 2.2f, 0f) : new Vector3(6f, 1f, 0f));
		if (bigCoin) Item(ItemType.Trophy, new Vector3(0f, 1.8f, 0f));

		GameManager gm = MakeGameManager(cam, false);
		// Replaces the levels.txt list that MakeGameManager set, so an elite run reads the list
		// passed in; the manager is activated last.
		World.Set(gm, "levels", World.Data(levels));
		gm.gameObject.SetActive(true);
		return gm;
	}

	static void Item(ItemType type, Vector3 position)
	{
		GameObject item = World.Root(type.ToString());
		item.transform.position = position;
		PickableItem pick = item.AddComponent<PickableItem>();
		World.Set(pick, "itemType", type);
		World.Set(pick, "itemBonusPrefab", World.Prefab(World.Root("Bonus")));
		// The model carries the Item tag and a trigger collider, scaled to 0.3.
		GameObject model = Part("Model", item.transform, "Item", typeof(MeshRenderer), typeof(BoxCollider));
		model.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		model.collider.isTrigger = true;
		item.SetActive(true);
	}

	/// Sets the medal thresholds the main menu would hand on, and signs in to Game Center.
	public static void Progress(int required)
	{
		// All six thresholds get the same value. A value of 0 lets the unlock test reach a theme
		// at once, while at 500 the few medals these tests earn stay below every threshold.
		StatsManager.RequiredMedalsEden = StatsManager.RequiredMedalsCaves = StatsManager.RequiredMedalsMines = required;
		StatsManager.RequiredMedalsAqua = StatsManager.RequiredMedalsPsycho = StatsManager.RequiredMedalsDark = required;
		GameCenterSingleton.Instance.Initialize();
		// Achievements and recorded design events are cleared, so each test sees only its own
		// reports.
		UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements(ok => { });
		GA.API.Design.Events.Clear();
	}

	/// The game's server stand-in on a free port of this machine; the online service is told to use it.
	public static GameServerStandIn.GameServer Server()
	{
		var server = new GameServerStandIn.GameServer();
		// Tests clear GAME_SERVER_URL again after stopping the server.
		server.Start(World.FreePort());
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		return server;
	}

	public static bool IsWon()
	{
		GameObject win = GameObject.Find("WinGUI");
		// The win menu counts as shown once it is found with a local X scale under 0.5.
		return win != null && win.transform.localScale.x < 0.5f;
	}
}

public class ProgressFinishTests
{
	[Fact]
	public void HeroAtTheExitFinishesTheLevelAndTheWinMenuCountsItUp()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		// The analytics folder is removed so Session_0.txt holds only this run.
		string analytics = Path.Combine(Application.persistentDataPath, "Analytics");
		if (Directory.Exists(analytics)) Directory.Delete(analytics, true);
		var server = ProgressScene.Server();
		Engine.RegisterScene("Level020", () => ProgressScene.Level(60));
		Application.LoadLevel("Level020");

		Assert.True(Engine.RunUntil(ProgressScene.IsWon, 900));
		Engine.RunSeconds(3f);
		Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(5); return server.Requests.Count > 0; }, 2000));
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		// Single requires exactly one SetLevelResult request.
		var result = server.Requests.Single(r => r.Path == "/SetLevelResult").Fields;
		Assert.Equal("Level020", result["levelName"]);
		// Two medals: one for finishing and one for time, since the best time is 60; the coin
		// waits off the path, so MedalCoins stays 0.
		Assert.Equal("2", result["numberOfMedalsLevel"]);
		Assert.Equal("1", result["hasMedalTimeLevel"]);

		Assert.False(StatsManager.IsLevelLocked("Level021"));
		Assert.False(StatsManager.IsLevelLocked("Cutscene_2"));
		Assert.Equal(2, PlayerPrefs.GetInt("Level020NumberOfMedals"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level020MedalTime"));
		Assert.Equal(0, PlayerPrefs.GetInt("Level020MedalCoins"));
		Assert.Equal(1, StatsManager.GetNumberOfWins());

		string[] rows = File.ReadAllLines(Path.Combine(analytics, "Session_0.txt"));
		// Row 2 is this level's result, starting with 19, the list index of Level020 when Level001
		// is 0.
		Assert.StartsWith("19\tLevel020\t", rows[2]);
		Assert.EndsWith("\t0\tFalse\t0\t2\tFalse\tTrue", rows[2]);
		Assert.True(Social.ReportedProgress.ContainsKey("com.quadelio.welsaria.grabbity.conquerorEden"));
		Assert.Contains(GA.API.Design.Events, e => e.Name == "EndLevel_Level020");
		Assert.Equal(19, FacebookManager.CurrentLevel);
		Assert.Equal(60, FacebookManager.CurrentBestTime);

		WinGUI win = UnityEngine.Object.FindObjectOfType(typeof(WinGUI)) as WinGUI;
		TextMesh[] texts = win.GetComponentsInChildren<TextMesh>();
		// Scores show three digits and coins two. The best time of 60 s shows as 01:00, and the
		// run's time as 00 and the seconds reported online.
		Assert.Equal("002", texts.First(t => t.name == "ScoreText").text);
		Assert.Equal("/01", texts.First(t => t.name == "TotalCoins").text);
		Assert.Equal("00", texts.First(t => t.name == "CoinsText").text);
		Assert.Equal("01:00", texts.First(t => t.name == "BestTime").text);
		Assert.True(texts.First(t => t.name == "Time").renderer.enabled);
		Assert.Equal("00:" + int.Parse(result["time"]).ToString("D2"), texts.First(t => t.name == "Time").text);
		// With two medals, the gold score text is expected white and the silver one gray.
		Assert.Equal(Color.white, texts.First(t => t.name == "goldScore").renderer.material.color);
		Assert.Equal(Color.gray, texts.First(t => t.name == "silverScore").renderer.material.color);
	}

	[Fact]
	public void TheOnlineResultCarriesThisLevelsMedalsNotTheGamesTotal()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		// Medals recorded for Level001 beforehand must not reach totalMedals, which carries this
		// level's 2.
		MenuKit.Played(3, "Level001");
		var server = ProgressScene.Server();
		Play("Level020", 60, false, false);
		Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(5); return server.Requests.Count > 0; }, 2000));
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Assert.Equal("2", server.Requests.Single(r => r.Path == "/SetLevelResult").Fields["totalMedals"]);
	}

	static void Play(string level, int bestTime, bool coinOnPath, bool bigCoin)
	{
		// After the win, seven seconds let the win menu count up before the asserts.
		Engine.RegisterScene(level, () => ProgressScene.Level(bestTime, coinOnPath, bigCoin));
		Application.LoadLevel(level);
		Engine.RunFrames(1);
		Assert.True(Engine.RunUntil(ProgressScene.IsWon, 900));
		Engine.RunSeconds(7f);
	}

	/// <summary>
	/// Row traces: coin on the path, big coin and a best time of 60 give 4 medals (finish, coin,
	/// time, big coin). Coin only, with best time 0, gives 2. Neither gives 1, the finishing medal.
	/// The score text shows these as 004, 002 and 001.
	/// </summary>
	[Theory]
	[InlineData(true, true, 60, 4, 1, 1, 1)]
	[InlineData(true, false, 0, 2, 1, 0, 0)]
	[InlineData(false, false, 0, 1, 0, 0, 0)]
	public void MedalsAreOneForFinishingPlusCoinsTimeAndBigCoin(bool coinOnPath, bool bigCoin, int bestTime, int medals, int coinMedal, int timeMedal, int bigMedal)
	{
		World.Fresh();
		ProgressScene.Progress(500);
		Play("Level005", bestTime, coinOnPath, bigCoin);

		Assert.Equal(medals, StatsManager.GetNumberOfMedalsLevel("Level005"));
		Assert.Equal(coinMedal, PlayerPrefs.GetInt("Level005MedalCoins"));
		Assert.Equal(timeMedal, PlayerPrefs.GetInt("Level005MedalTime"));
		Assert.Equal(bigMedal, PlayerPrefs.GetInt("Level005MedalBigCoin"));
		Assert.Equal(bigMedal == 1, Social.ReportedProgress.ContainsKey("com.quadelio.welsaria.grabbity.littleStar"));
		Assert.Equal(medals.ToString("D3"), GameObject.Find("ScoreText").GetComponent<TextMesh>().text);
		Assert.Equal(coinMedal == 1 ? "01" : "00", GameObject.Find("CoinsText").GetComponent<TextMesh>().text);
		Assert.False(StatsManager.IsLevelLocked("Level006"));
	}

	[Fact]
	public void AWorseReplayKeepsTheMedalsAndMergesIntoTheSessionFile()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		// Session 7 names the file, which is deleted first so only these two runs are in it.
		StatsManager.SetCurrentSessionNumber(7);
		string file = Path.Combine(Application.persistentDataPath, "Analytics", "Session_7.txt");
		if (File.Exists(file)) File.Delete(file);

		// The first run earns 3 medals (finish, coin, time) and the second only 1, so the level
		// keeps 3 and the wins count is 2. Rows 2 and 3 of the file hold the two runs, and row 4
		// the total line.
		Play("Level005", 60, true, false);
		Play("Level005", 0, false, false);

		Assert.Equal(3, StatsManager.GetNumberOfMedalsLevel("Level005"));
		Assert.Equal(2, StatsManager.GetNumberOfWins());
		string[] rows = File.ReadAllLines(file);
		Assert.Equal(5, rows.Length);
		Assert.Contains("\tLevel005\t", rows[2]);
		Assert.EndsWith("\t1\tFalse\t0\t3\tTrue\tTrue", rows[2]);
		Assert.EndsWith("\t0\tFalse\t0\t3\tFalse\tFalse", rows[3]);
		Assert.Equal("TotalMedalsInGame: 0", rows[4]);
	}

	[Fact]
	public void ReachingThemeMedalsShowsTheUnlockNoticeOnce()
	{
		World.Fresh();
		// Thresholds of 0 make the first win reach a theme. The page theme becomes 1 and the
		// notice flag is saved, while the wins count stays 0.
		ProgressScene.Progress(0);
		Play("Level005", 60, true, false);

		Assert.Equal(1, StatsManager.GetCurrentPageTheme());
		Assert.Equal(1, PlayerPrefs.GetInt("MessageUnlockedEnden"));
		Assert.Equal(0, StatsManager.GetNumberOfWins());
		WinGUI win = UnityEngine.Object.FindObjectOfType(typeof(WinGUI)) as WinGUI;
		// Next's goto now targets a notice with theme_caves shown, and its level action is off.
		GameObject nag = win.ContinueButton.GetComponent<ButtonGotoMenuSection>().MenuSectionToGo;
		Assert.True(nag.transform.FindChild("theme_caves").gameObject.activeSelf);
		Assert.False(win.ContinueButton.GetComponent<ButtonDoLevelAction>().enabled);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("MenuSection").Count(m => m.name == "NagScreen"));

		// Next now brings the notice up in front of the camera instead of loading the next level.
		World.Tap(win.ContinueButton);
		Engine.RunSeconds(1f);
		Assert.Equal(new Vector3(0f, 0.5f, 90f), nag.transform.localPosition);
		Assert.Equal(new Vector3(0.9f, 0.9f, 1f), nag.transform.localScale);
		Assert.Equal("Level005", Application.loadedLevelName);

		// With the page theme reset and a second win, the theme stays 0 and the wins count reaches
		// 1, so the notice is not shown again.
		StatsManager.SetCurrentPageTheme(0);
		Play("Level006", 60, true, false);
		Assert.Equal(0, StatsManager.GetCurrentPageTheme());
		Assert.Equal(1, StatsManager.GetNumberOfWins());
	}
}

public class ProgressWinButtonsTests
{
	/// <summary>
	/// Builds Level020 with a best time of 60, waits for the win, then allows 4 s for the menu's
	/// buttons.
	/// </summary>
	public static void Win(string level = "Level020", string levels = "levels.txt")
	{
		World.Fresh();
		ProgressScene.Progress(500);
		Engine.RegisterScene(level, () => ProgressScene.Level(60, levels: levels));
		Application.LoadLevel(level);
		Assert.True(Engine.RunUntil(ProgressScene.IsWon, 900));
		Engine.RunSeconds(4f);
	}

	[Fact]
	public void NextOnTheWinMenuLoadsTheNextEntryOfTheLevelList()
	{
		Win();
		World.Tap(GameObject.Find("NextButton"));

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Cutscene_2", 300));
		// Cutscene_2 follows Level020 in the list, and the current level moves to its index, 20.
		Assert.Equal(20, StatsManager.GetCurrentLevel());
	}

	[Theory]
	[InlineData("ReplayButton", "Level020", false, false)]
	[InlineData("MenuButton", "MainMenu", false, false)]
	[InlineData("PacksButton", "MainMenu", true, false)]
	[InlineData("StoreButton", "MainMenu", false, true)]
	public void ReplayAndBackButtonsLoadTheirScene(string button, string scene, bool showPacks, bool showStore)
	{
		Win();
		bool reloaded = false;
		// Re-registering Level020 with a flag setter shows that a reload happened, without
		// building the level again.
		Engine.RegisterScene("Level020", () => reloaded = true);
		World.Tap(GameObject.Find(button));

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == scene && (scene != "Level020" || reloaded), 300));
		// Leaving by any of these buttons keeps the current level at 19; packs and store also set
		// their show flags for the main menu.
		Assert.Equal(19, StatsManager.GetCurrentLevel());
		Assert.Equal(showPacks, StatsManager.IsShowLevelMenuPack());
		Assert.Equal(showStore, StatsManager.IsShowMenuStore());
	}

	/// The flag the win menu leaves is read by the main menu (built with the menu tests' kit).
	[Theory]
	[InlineData("PacksButton")]
	[InlineData("StoreButton")]
	public void TheMainMenuThenOpensTheLevelPacksOrTheStore(string button)
	{
		Win();
		World.Tap(GameObject.Find(button));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu", 300));

		GameObject store = null;
		// The kit adds an inactive store section; after 1.5 s the packs or the store is shown, and
		// both flags are cleared.
		MenuKit menu = MenuKit.LoadMainMenu(kit => store = MenuKit.Section("StoreMenuGUI", false));
		Engine.RunSeconds(1.5f);

		Assert.Equal(button == "PacksButton", MenuKit.Shown(menu.Levels));
		Assert.Equal(button == "StoreButton", MenuKit.Shown(store));
		Assert.False(StatsManager.IsShowLevelMenuPack() || StatsManager.IsShowMenuStore());
	}
}
