/*
 * Tests the in-level and options menus: pausing and resuming, the music and sound toggles, stat
 * displays, progress reset, full erase and the app rater prompt. RegisterLevel registers a scene
 * builder that lays out a level's camera, its pause, win and options prefabs, and a GameManager
 * wired to them through World.Set; loading that scene runs the builder. Main-menu tests go through
 * MenuKit.LoadMainMenu and add buttons in its callback. They wait 2.1 s for the menu to fade in,
 * then tap and run the engine before reading PlayerPrefs, StatsManager and section positions.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using Xunit;

public class MenuOptionsTests
{
	// A menu prefab woken in the scene before it becomes a prefab.
	static GameObject SectionPrefab(GameObject go)
	{
		// The tag is set and the tree woken while the object is still in the scene, so what
		// World.Prefab receives is already tagged and active.
		go.tag = "MenuSection";
		MenuKit.Activate(go);
		return World.Prefab(go);
	}

	static GameObject LevelButton(string name, Transform parent, Vector3 local, bool pause = false)
	{
		GameObject b = MenuKit.Button(name, parent, local, typeof(ButtonGotoMenuSection), "pauseGame", pause);
		// A unit-sized collider suits the level camera's orthographic size of 4.5, whereas
		// MenuKit.Button makes 60-unit colliders for the menu camera.
		b.GetComponent<BoxCollider>().size = Vector3.one;
		return b;
	}

	// A level scene with its GameManager and the in-level menu prefabs (pause, pause button, win, options).
	static void RegisterLevel(string level)
	{
		Engine.RegisterScene(level, () => {
			Camera cam = World.OrthoCamera(new Vector3(0, 0, -10), 4.5f);
			GameObject pause = MenuKit.Obj("PauseGUI", null, Vector3.zero, typeof(PauseGUI));
			PauseGUI pauseGUI = pause.GetComponent<PauseGUI>();
			// Both pause buttons are children of the pause object, so the LevelText child created
			// below is their sibling and is found through ContinueButton's parent.
			pauseGUI.ContinueButton = LevelButton("ContinueButton", pause.transform, new Vector3(-2, 0, 0)).GetComponent<ButtonGotoMenuSection>();
			pauseGUI.OptionsButton = LevelButton("OptionsButton", pause.transform, new Vector3(2, 0, 0)).GetComponent<ButtonGotoMenuSection>();
			World.Set(pauseGUI, "levelText", MenuKit.Obj("LevelText", pause.transform, Vector3.up, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>());
			GameObject simple = MenuKit.Obj("PauseSimpleGUI", null, Vector3.zero);
			// The only button created with pauseGame true; tapping it is what freezes time.
			LevelButton("PauseMenuButton", simple.transform, Vector3.zero, true);
			GameObject win = MenuKit.Obj("WinGUI", null, Vector3.zero);
			// The win screen's PauseGUI sits on a child panel, so its level text is read back with
			// GetComponentInChildren.
			GameObject winPanel = MenuKit.Obj("Panel", win.transform, Vector3.zero, typeof(PauseGUI));
			World.Set(winPanel.GetComponent<PauseGUI>(), "levelText", MenuKit.Obj("LevelText", winPanel.transform, Vector3.up, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>());
			GameObject options = MenuKit.Obj("OptionsGameGUI", null, Vector3.zero);
			LevelButton("BackButton", options.transform, Vector3.zero);

			GameObject gm = MenuKit.Obj("GameManager", null, Vector3.zero, typeof(GameManager));
			// Placed at z -5, between the camera at -10 and the menus at 0, and tagged so it can
			// be found by tag.
			GameObject plane = MenuKit.Obj("TransitionTexture", gm.transform, new Vector3(0, 0, -5), typeof(MeshRenderer), typeof(SphereCollider));
			plane.tag = "TransitionTexture";
			GameObject rig = MenuKit.Obj("TiltRig", gm.transform, Vector3.zero, typeof(CameraTiltController));
			World.Set(rig.GetComponent<CameraTiltController>(), "mainCamera", cam);
			GameManager manager = gm.GetComponent<GameManager>();
			World.Set(manager, "levels", World.Data("levels.txt"));
			World.Set(manager, "mainMenuLevel", "MainMenu");
			World.Set(manager, "pauseGUIPrefab", SectionPrefab(pause));
			World.Set(manager, "pauseSimpleGUIPrefab", SectionPrefab(simple));
			World.Set(manager, "winGUIPrefab", SectionPrefab(win));
			World.Set(manager, "optionsGUIPrefab", SectionPrefab(options));
			World.Set(manager, "edenBGK", World.Prefab("EdenBackdrop"));
			// Activated last, so every field set above is in place before the manager and its
			// children wake.
			MenuKit.Activate(gm);
		});
	}

	[Fact]
	public void PauseButtonFreezesTimeAndContinueResumesIt()
	{
		World.Fresh();
		RegisterLevel("Level007");
		Application.LoadLevel("Level007");
		Engine.RunFrames(3);
		GameObject pause = GameObject.Find("PauseGUI");
		// For Level007, both the pause text and the win text are expected to read 07.
		Assert.Equal("07", pause.GetComponent<PauseGUI>().ContinueButton.transform.parent.Find("LevelText").GetComponent<TextMesh>().text);
		Assert.Equal("07", GameObject.Find("WinGUI").GetComponentInChildren<TextMesh>().text);

		// No frame runs after this tap; the time scale, the Paused pref and the positions are
		// expected to change within the tap itself.
		World.Tap(GameObject.Find("PauseMenuButton"));
		Assert.Equal(0f, Time.timeScale);
		Assert.True(StatsManager.IsGamePausedInPrefs());
		// The full pause menu moves to y -1.55, and the simple pause button is parked at (1000,
		// -1000).
		Assert.Equal(new Vector3(0, -1.55f, 0), pause.transform.position);
		Assert.Equal(new Vector3(1000, -1000, 0), GameObject.Find("PauseSimpleGUI").transform.position);

		World.Tap(pause.GetComponent<PauseGUI>().ContinueButton.gameObject);
		Assert.Equal(1f, Time.timeScale);
		// Continue swaps the two back, clears the Paused pref and sets the screen never to sleep.
		Assert.Equal(0, PlayerPrefs.GetInt("Paused"));
		Assert.Equal(new Vector3(1000, -1000, 0), pause.transform.position);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
	}

	static AudioSource Music(string name)
	{
		return GameObject.Find(name).GetComponent<AudioSource>();
	}

	[Fact]
	public void MusicToggleStopsAndRestartsTheThemeThatCrossFadesIntoALevel()
	{
		World.Fresh();
		// Two distinct textures let Assert.Same tell which one the toggle renders.
		Texture2D on = new Texture2D(1, 1), off = new Texture2D(1, 1);
		MenuKit m = MenuKit.LoadMainMenu(k => {
			GameObject go = MenuKit.Obj("MusicManager", null, Vector3.zero, typeof(MusicManager));
			MusicManager music = go.GetComponent<MusicManager>();
			music.Audio1 = World.Make("Music1", null, typeof(AudioSource)).GetComponent<AudioSource>();
			music.Audio2 = World.Make("Music2", null, typeof(AudioSource)).GetComponent<AudioSource>();
			// Both audio sources hang under the manager object; they are later looked up by name
			// with GameObject.Find.
			music.Audio1.transform.parent = music.Audio2.transform.parent = go.transform;
			music.MainMenuTheme = new AudioClip("MenuTheme", 60);
			music.EdenTheme = new AudioClip("EdenTheme", 60);
			// Activated only after both sources and both themes are set.
			go.SetActive(true);
			MenuKit.Button("MusicToggle", k.MainMenu.transform, new Vector3(300, 100, 0), typeof(ToggleButton), "boolKeyValue", "MusicON",
				"toggleOnTexture", on, "toggleOffTexture", off, "buttonReleaseSound", new AudioClip("Click", 0.2f));
		});
		// 2.1 s lets the menu fade in; by then the menu theme is playing on Music2 at volume 0.75.
		Engine.RunSeconds(2.1f);
		GameObject toggle = m.MainMenu.transform.Find("MusicToggle").gameObject;
		Assert.Same(on, toggle.renderer.material.mainTexture);
		Assert.Equal("MenuTheme", Music("Music2").clip.name);
		Assert.True(Music("Music2").isPlaying);
		Assert.Equal(0.75f, Music("Music2").volume, 3);

		World.Tap(toggle);
		// After the tap and 0.3 s, MusicON is 0, the off texture shows, the click has played on
		// the toggle's own AudioSource and Music2 is silent.
		Engine.RunSeconds(0.3f);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicON"));
		Assert.Same(off, toggle.renderer.material.mainTexture);
		Assert.Equal("Click", toggle.GetComponent<AudioSource>().LastPlayed);
		Assert.Equal(0f, Music("Music2").volume);

		World.Tap(toggle);
		Engine.RunSeconds(0.3f);
		Assert.Equal(1, PlayerPrefs.GetInt("MusicON"));
		Assert.Same(on, toggle.renderer.material.mainTexture);
		// Turning music back on starts the theme on Music1, the other source, at 0.75.
		Assert.Equal("MenuTheme", Music("Music1").clip.name);
		Assert.Equal(0.75f, Music("Music1").volume, 3);

		// The music manager lives on into the level, whose theme cross-fades in over 0.5 s.
		RegisterLevel("Level001");
		Application.LoadLevel("Level001");
		Engine.RunFrames(1);
		Assert.Equal("EdenTheme", Music("Music2").clip.name);
		// One frame after the load the Eden theme is on Music2. After 0.6 s, past the 0.5 s fade,
		// Music2 is at 0.75 and Music1 at 0.
		Engine.RunSeconds(0.6f);
		Assert.Equal(0.75f, Music("Music2").volume, 3);
		Assert.Equal(0f, Music("Music1").volume);
	}

	[Fact]
	public void WithSoundOffNoButtonSoundPlays()
	{
		World.Fresh();
		MenuKit m = MenuKit.LoadMainMenu(k => {
			MenuKit.Button("SoundToggle", k.MainMenu.transform, new Vector3(300, 100, 0), typeof(ToggleButton), "boolKeyValue", "SoundON",
				"buttonReleaseSound", new AudioClip("Click", 0.2f));
			MenuKit.Button("Options", k.MainMenu.transform, new Vector3(300, -100, 0), typeof(ButtonGotoMenuSection),
				"menuSectionToGo", k.MainMenu, "buttonReleaseSound", new AudioClip("Release", 0.2f));
			MenuKit.Button("Back", k.MainMenu.transform, new Vector3(300, 0, 0), typeof(MenuButton), "type", MenuButtonType.GotoRoot,
				"typeParameters", "MainMenu", "buttonReleaseSound", new AudioClip("Release", 0.2f));
			MenuKit.Button("MusicToggle", k.MainMenu.transform, new Vector3(100, 0, 0), typeof(ToggleButton), "boolKeyValue", "MusicON",
				"buttonReleaseSound", new AudioClip("Click", 0.2f));
		});
		Engine.RunSeconds(2.1f);
		GameObject toggle = m.MainMenu.transform.Find("SoundToggle").gameObject;
		GameObject[] buttons = { m.MainMenu.transform.Find("Options").gameObject, m.MainMenu.transform.Find("Back").gameObject,
			m.MainMenu.transform.Find("MusicToggle").gameObject };
		// The first pass taps the sound toggle off (SoundON 0), and nothing may play. The second
		// pass taps it on, and each button, tapped once per pass, must have played exactly once.
		// So the cumulative count of 1 also proves the first pass played none.
		foreach (int sound in new[] { 0, 1 }) {
			World.Tap(toggle);
			Engine.RunSeconds(1f);
			foreach (GameObject button in buttons) {
				World.Tap(button);
				Engine.RunSeconds(1f);
			}
			Assert.Equal(sound, PlayerPrefs.GetInt("SoundON"));
			// A button with no AudioSource counts as zero plays through ?. and ??.
			Assert.Equal(sound, toggle.GetComponent<AudioSource>()?.PlayCount ?? 0);
			foreach (GameObject button in buttons)
				Assert.Equal(sound, button.GetComponent<AudioSource>()?.PlayCount ?? 0);
		}
	}

	/// <summary>
	/// Worked cases: 42 is shown as is, 1234 is capped at 999, and 3725.4 s is shown as 01:02:05,
	/// that is 1 h, 2 min and 5 s with the fraction dropped.
	/// </summary>
	[Theory]
	[InlineData("Deaths", false, 42, "42")]
	[InlineData("Jumps", false, 1234, "999")]
	[InlineData("TotalTimePlayed", true, 3725.4f, "01:02:05")]
	public void StatShowsItsPrefCappedOrAsTime(string key, bool time, float value, string shown)
	{
		World.Fresh();
		// Time stats are stored as floats and the others as ints, matching IsTimeStat.
		if (time) PlayerPrefs.SetFloat(key, value); else PlayerPrefs.SetInt(key, (int)value);
		GameObject stat = MenuKit.Obj("Stat", null, Vector3.zero, typeof(StatGUI));
		stat.GetComponent<StatGUI>().StatToLift = key;
		stat.GetComponent<StatGUI>().IsTimeStat = time;
		MenuKit.Obj("Text", stat.transform, Vector3.zero, typeof(MeshRenderer), typeof(TextMesh));
		// Key and flag are set while the object is inactive, then the tree is activated and one
		// frame run before the text is read.
		MenuKit.Activate(stat);
		Engine.RunFrames(1);
		Assert.Equal(shown, stat.GetComponentInChildren<TextMesh>().text);
	}

	[Fact]
	public void ResetClearsProgressButKeepsSettingsAndRebuildsThePacks()
	{
		World.Fresh();
		// Three levels at three medals each, plus non-default music, sound and session values, so
		// the test can tell which ones survive the reset.
		MenuKit.Played(3, "Level001", "Level002", "Level003");
		StatsManager.SetIsFirstTimePlaying(false);
		PlayerPrefs.SetInt("MusicON", 0);
		PlayerPrefs.SetInt("SoundON", 0);
		StatsManager.SetCurrentSessionNumber(4);
		MenuKit m = MenuKit.LoadMainMenu(k => {
			// Yes goes to ThemeMenu and sends DeleteAllStats upwards to the WarningMenu, where
			// WarningGUI sits.
			k.WarningMenu.AddComponent<WarningGUI>();
			MenuKit.Button("Yes", k.WarningMenu.transform, new Vector3(300, -200, 0), typeof(MenuButton), "type", MenuButtonType.GotoRoot,
				"typeParameters", "ThemeMenu", "sendMessageUpwardsFunction", "DeleteAllStats");
		});
		Engine.RunSeconds(2.1f);
		// With progress present, New Game opens the warning section instead of the theme menu.
		World.Tap(m.NewGame);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.WarningMenu));

		World.Tap(m.WarningMenu.transform.Find("Yes").gameObject);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.ThemeMenu));
		Assert.True(StatsManager.IsLevelLocked("Level002"));
		Assert.Equal(0, StatsManager.GetNumberOfMedalsLevel("Level001"));
		Assert.True(StatsManager.IsNewGame());
		// Music and sound stay 0, the pack unlock pref is written as 0 rather than left at the -1
		// default, and the session number goes from 4 to 5.
		Assert.Equal(0, PlayerPrefs.GetInt("MusicON", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("SoundON", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("LevelPack01Unlocked", -1));
		Assert.Equal(5, StatsManager.GetCurrentSessionNumber());
		Assert.Same(m.ThemeMenu, m.NewGame.GetComponent<ButtonGotoMenuSection>().MenuSectionToGo);
		// The packs are built again, once, with the first level alone open.
		Assert.Equal(8, GameObject.FindGameObjectsWithTag("LevelPack").Length);
		Assert.True(m.Slot(0, "Level002").GetComponent<ButtonDoLevelAction>().Locked);
		Assert.False(m.Slot(0, "Level001").GetComponent<ButtonDoLevelAction>().Locked);
		Assert.True(m.Continue.GetComponent<ButtonGotoMenuSection>().Locked);
	}

	[Fact]
	public void EraseAllWipesEverythingResetsAchievementsAndReloads()
	{
		World.Fresh();
		MenuKit.Played(3, "Level001", "Level002");
		// Achievement progress is reported before loading, so the erase can be seen to empty
		// Social.ReportedProgress.
		GameCenterSingleton.Instance.Initialize();
		GameCenterSingleton.Instance.ReportAchievementProgress("firstJump", 110);
		MenuKit m = MenuKit.LoadMainMenu(k =>
			MenuKit.Button("Erase", k.MainMenu.transform, new Vector3(300, 0, 0), typeof(ButtonSendMessage), "message", "EraseAll")
				.AddComponent<EraseAllButton>());
		// Taken after the first build, so builds + 1 later means the erase reloaded the main menu
		// exactly once.
		int builds = MenuKit.Builds;
		Engine.RunSeconds(2.1f);
		// Set after the menu has loaded, so seeing 1 afterwards shows the erase cleared prefs and
		// the reload wrote the defaults.
		PlayerPrefs.SetInt("MusicON", 0);
		Assert.NotEmpty(Social.ReportedProgress);
		World.Tap(m.MainMenu.transform.Find("Erase").gameObject);
		Engine.RunFrames(1);
		Assert.Equal(builds + 1, MenuKit.Builds);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(Social.ReportedProgress);
		Assert.Equal(0, StatsManager.GetNumberOfMedalsLevel("Level001"));
		Assert.True(StatsManager.IsLevelLocked("Level002"));
		Assert.Equal(1, PlayerPrefs.GetInt("MusicON"));   // a first run again
		// After the wipe the rater counter starts over, and the single reload brings it to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("AppRaterNumber"));
	}

	[Fact]
	public void ARatedAppIsNotAskedAgain()
	{
		World.Fresh();
		StatsManager.SetIsFirstTimePlaying(false);
		PlayerPrefs.SetInt("RatedApp", 1);
		PlayerPrefs.SetInt("AppRaterNumber", 9);
		MenuKit m = MenuKit.LoadMainMenu();
		Engine.RunSeconds(2.1f);
		// Each main menu load adds one to AppRaterNumber, here 9 to 10, but RatedApp 1 keeps the
		// prompt hidden.
		Assert.Equal(10, PlayerPrefs.GetInt("AppRaterNumber"));
		Assert.False(MenuKit.Shown(m.AppRaterMenu));
		Assert.True(MenuKit.Shown(m.MainMenu));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AppRaterShowsAfterSixMenuLoadsAndEitherAnswerResetsItsCount(bool approve)
	{
		World.Fresh();
		MenuKit m = null;
		// Seven loads: the prompt stays hidden on loads one to six and shows on the seventh, with
		// the main menu moved to (2000, -2000).
		for (int i = 1; i <= 7; i++) {
			m = MenuKit.LoadMainMenu(k => {
				// The iOS store number set here becomes the id in the review URL opened on
				// approval.
				World.Set(k.AppRaterMenu.AddComponent<AppRaterGUI>(), "rateAppstoreNumberIOS", "555");
				MenuKit.Button("Answer", k.AppRaterMenu.transform, new Vector3(300, -200, 0), typeof(MenuButton), "type", MenuButtonType.GotoRoot,
					"typeParameters", "MainMenu", "sendMessageUpwardsFunction", approve ? "ApproveRater" : "DenyRater");
			});
			Engine.RunSeconds(2.1f);
			Assert.Equal(i == 7, MenuKit.Shown(m.AppRaterMenu));
		}
		Assert.Equal(new Vector3(2000, -2000, 0), m.MainMenu.transform.position);

		World.Tap(m.AppRaterMenu.transform.Find("Answer").gameObject);
		Engine.RunSeconds(1f);
		// Either answer resets the counter to 0; only approval opens the review page, and denial
		// leaves LastOpenedURL null.
		Assert.Equal(0, PlayerPrefs.GetInt("AppRaterNumber"));
		Assert.True(MenuKit.Shown(m.MainMenu));
		Assert.Equal(approve ? "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=555" : null,
			Application.LastOpenedURL);
	}
}
