/*
 * Builds a small level scene in the test engine and checks what the level manager makes of it, and
 * how device tilt drives gravity and the flat-device warning. PlayLevel.Load clears the world and
 * seeds the music pref, the accelerometer reading and gravity. It then registers Build under the
 * scene name and loads it, so Build runs inside the load and fills the same PlayLevel that Load
 * returns. Build creates each scripted object inactive, sets its fields through World.Set, and
 * only then activates it, so the values are in place when the object wakes; the game manager is
 * switched on last, after any extras. Tests then advance the engine by frames or seconds and
 * assert on the scene, StatsManager and PlayerPrefs.
 */
using System;
using UnityEngine;
using Xunit;

/// A small level for the play tests, built as its scene would hold it (placeholder art): audio and
/// music managers, the level manager with its transition plane, camera, tilt rig and menu prefabs,
/// a floor wall, a door that spawns the hero prefab, and whatever a test adds.
sealed class PlayLevel
{
	public GameManager Manager;
	public Camera Camera;
	public GameObject Plane, Floor, Rig;
	public DoorEntrance Door;
	public MusicManager Music;
	/// <summary>
	/// One clip object is shared by every single-clip and clip-array sound field of the hero
	/// prefab.
	/// </summary>
	public readonly AudioClip Clip = new AudioClip("placeholder", 0.5f);
	/// <summary>
	/// Build fills this in the order of its themes array, so Tiles[1] is the eden wall texture and
	/// Tiles[2] the cave one; the tests compare the floor's material against these instances with
	/// Assert.Same.
	/// </summary>
	public readonly Texture2D[] Tiles = new Texture2D[8];

	/// <summary>
	/// Searches the scene for a Player on every read, so it is null until the door has spawned the
	/// hero; Prototype below reads the prefab held by the door instead.
	/// </summary>
	public Player Hero { get { return UnityEngine.Object.FindObjectOfType(typeof(Player)) as Player; } }

	/// Loads `scene` (a level of data/levels.txt) built with the door at doorAt; `extras` adds hazards
	/// after the walls and door and before the level manager wakes.
	public static PlayLevel Load(string scene = "Level001", float doorHeight = 1.2f, Action<PlayLevel> extras = null, bool accelerometer = true, string levels = "levels.txt")
	{
		World.Fresh();
		// The setup test relies on music being on when it expects the Eden theme to be playing.
		PlayerPrefs.SetInt("MusicON", 1);
		// An acceleration of (0, -1, 0) is the upright reading, and gravity is reset to -9.81 on
		// Y, so every test starts from the same tilt and pull whatever an earlier test left
		// behind.
		Input.SetAcceleration(new Vector3(0f, -1f, 0f));
		Physics.gravity = new Vector3(0f, -9.81f, 0f);
		PlayLevel l = new PlayLevel();
		// The builder is a closure over l, so the objects Build stores land on the instance
		// returned below; nothing is built until LoadLevel asks for this scene.
		Engine.RegisterScene(scene, () => l.Build(doorHeight, extras, accelerometer, levels));
		Application.LoadLevel(scene);
		// One frame lets the load run, so by return the fields that Build sets are filled.
		Engine.RunFrames(1);
		return l;
	}

	public static Touch Touch(Vector2 at, TouchPhase phase) { return new Touch { fingerId = 0, position = at, phase = phase }; }

	public Player Prototype { get { return World.Get<GameObject>(Door, "playerGameObjectToSpawn").GetComponent<Player>(); } }

	/// Runs until the door has spawned the hero and handed it control.
	public Player Spawn()
	{
		// Fails the test if RunUntil's budget of 300 is used up before a Player exists and reports
		// CanBeControlled.
		Assert.True(Engine.RunUntil(() => Hero != null && Hero.CanBeControlled, 300));
		return Hero;
	}

	void Build(float doorHeight, Action<PlayLevel> extras, bool accelerometer, string levels)
	{
		// Order here: audio and music, floor and grass, the inactive game manager with its theme
		// and menu fields, transition plane and camera, tilt parts, door, extras, and last the
		// manager's activation.
		World.Make("AudioManager", null, typeof(AudioManager));
		GameObject music = new GameObject("MusicManager");
		// The music object stays inactive while its sources and theme clips are assigned; Audio2
		// lives on a child, and Audio2 is the source the setup tests expect to carry the chosen
		// theme.
		music.SetActive(false);
		Music = music.AddComponent<MusicManager>();
		Music.Audio1 = music.AddComponent<AudioSource>();
		Music.Audio2 = World.Child(music, "Second", null, typeof(AudioSource)).GetComponent<AudioSource>();
		Music.EdenTheme = new AudioClip("EdenTheme", 60f);
		Music.DarkTheme = new AudioClip("DarkTheme", 60f);
		Music.CavernTheme = new AudioClip("CavernTheme", 60f);
		music.SetActive(true);

		// The floor is 40 wide, 1 high and 2 deep at the origin, with the default Wall tag; the
		// tests look at its material for the theme's wall texture and the elite grey shader.
		Floor = Wall(new Vector3(0f, 0f, 0f), new Vector3(40f, 1f, 2f));
		// A tagged Grass object whose child's skinned renderer the setup test expects to receive
		// the theme's grass texture, for example edenGrass in Level001.
		World.Child(World.Make("Grass", "Grass"), "Blades", null, typeof(SkinnedMeshRenderer));

		// The level manager wakes last, as the scene's objects all exist before any Awake.
		GameObject gm = new GameObject("GameManager");
		gm.SetActive(false);
		Manager = gm.AddComponent<GameManager>();
		// The level list comes from the data file named by levels, so an elite test passes
		// elite_levels.txt here.
		World.Set(Manager, "levels", World.Data(levels));
		World.Set(Manager, "mainMenuLevel", "MainMenu");
		// Each prefix yields three manager fields: prefix+"Tiles", prefix+"Grass" and
		// prefix+"BGK". The test finds "edenBGK(Clone)", so the backdrop prefab of the chosen
		// theme is instantiated.
		string[] themes = { "mine", "eden", "cave", "psycho", "dark", "center", "mantle" };
		for (int i = 0; i < themes.Length; i++)
		{
			Tiles[i] = new Texture2D(4, 4) { name = themes[i] + "Tiles" };
			World.Set(Manager, themes[i] + "Tiles", Tiles[i]);
			World.Set(Manager, themes[i] + "Grass", new Texture2D(4, 4) { name = themes[i] + "Grass" });
			GameObject bgk = World.Prefab(themes[i] + "BGK");
			World.Child(bgk, "Backdrop", null, typeof(MeshRenderer));
			World.Set(Manager, themes[i] + "BGK", bgk);
		}
		// Must come after Manager is assigned, because each menu prefab is stored on one of the
		// manager's fields.
		MenuPrefabs();

		// The transition plane is a child of the manager; the setup test expects its renderer and
		// collider to be on at start and both off once the fade ends.
		Plane = World.Child(gm, "TransitionTexture", "TransitionTexture", typeof(MeshRenderer), typeof(BoxCollider));
		GameObject cam = World.Child(gm, "Main Camera", "MainCamera", typeof(Camera));
		cam.transform.position = new Vector3(0f, 1f, -10f);
		Camera = cam.GetComponent<Camera>();
		Camera.orthographic = true;
		// Setup tests pass false and get no warning texture or handler. The default true adds a
		// warning with empty image sequences and an AccelerometerHandler on the camera, which the
		// tilt tests need.
		if (accelerometer)
		{
			GameObject warning = World.Make("WarningTexture", "WarningTexture", typeof(MeshRenderer));
			WarningTexture wt = warning.AddComponent<WarningTexture>();
			wt.imagesequenceIpad = new Texture2D[0];
			wt.imagesequenceIphone = new Texture2D[0];
			cam.AddComponent<AccelerometerHandler>();
		}
		// The desktop tilt rig: a sphere with its pointer; device tilt removes the whole rig.
		Rig = World.Child(gm, "TiltRig", null, typeof(MeshRenderer));
		GameObject pointer = World.Child(Rig, "Pointer", null, typeof(MeshRenderer));
		// The pointer is kept inactive until its tilt controller has the camera, so the camera is
		// set before the controller wakes.
		pointer.SetActive(false);
		World.Set(pointer.AddComponent<CameraTiltController>(), "mainCamera", Camera);
		pointer.SetActive(true);

		GameObject door = new GameObject("DoorEntrance");
		// The door is placed at doorHeight while inactive. The tests read doorNormal or doorElite
		// from its model child's skinned renderer, and the hero prefab is the object it spawns.
		door.SetActive(false);
		door.transform.position = new Vector3(0f, doorHeight, 0f);
		World.Child(door, "DoorModel", null, typeof(Animation), typeof(SkinnedMeshRenderer));
		Door = door.AddComponent<DoorEntrance>();
		World.Set(Door, "playerGameObjectToSpawn", HeroPrefab());
		World.Set(Door, "normalTexture", new Texture2D(4, 4) { name = "doorNormal" });
		World.Set(Door, "eliteTexture", new Texture2D(4, 4) { name = "doorElite" });
		door.SetActive(true);

		// Extras see every object except an active manager, so a test can change state the manager
		// reads when it wakes; the Sandbox test sets the current level to 22 here.
		if (extras != null) extras(this);
		gm.SetActive(true);
	}

	void MenuPrefabs()
	{
		// The four menu prefabs are tagged MenuSection, and their buttons get no targets here. The
		// setup test expects Continue to lead to PauseSimpleGUI, Options to OptionsGameGUI, and
		// both back buttons to PauseGUI once the menus are built under the camera.
		GameObject pause = World.Prefab("PauseGUI", "MenuSection");
		PauseGUI pg = pause.AddComponent<PauseGUI>();
		pg.ContinueButton = Button(pause, "ContinueButton");
		pg.OptionsButton = Button(pause, "OptionsButton");
		World.Set(pg, "levelText", World.Child(pause, "LevelText", null, typeof(TextMesh)).GetComponent<TextMesh>());
		World.Set(Manager, "pauseGUIPrefab", pause);

		GameObject simple = World.Prefab("PauseSimpleGUI", "MenuSection");
		Button(simple, "PauseMenuButton");
		World.Set(Manager, "pauseSimpleGUIPrefab", simple);

		GameObject win = World.Prefab("WinGUI", "MenuSection");
		GameObject gui = World.Child(win, "GUI");
		// The win menu carries a PauseGUI on its GUI child only to hold a level text.
		World.Set(gui.AddComponent<PauseGUI>(), "levelText", World.Child(gui, "LevelText", null, typeof(TextMesh)).GetComponent<TextMesh>());
		World.Set(Manager, "winGUIPrefab", win);

		GameObject options = World.Prefab("OptionsGameGUI", "MenuSection");
		Button(options, "BackButton");
		World.Set(Manager, "optionsGUIPrefab", options);
	}

	/// <summary>
	/// The mesh and box collider make the button tappable; the ButtonGotoMenuSection is returned so
	/// callers can assign it.
	/// </summary>
	static ButtonGotoMenuSection Button(GameObject parent, string name)
	{
		return World.Child(parent, name, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(ButtonGotoMenuSection)).GetComponent<ButtonGotoMenuSection>();
	}

	/// The hero: rigidbody and capsule, an animated model with a head mount, the speech bubble,
	/// placeholder sounds and the pumpkin head prefab.
	GameObject HeroPrefab()
	{
		// The capsule has radius 0.3 and height 1 along the Y axis (direction 1).
		GameObject p = World.Prefab("Player", "Player");
		p.AddComponent<Rigidbody>();
		CapsuleCollider capsule = p.AddComponent<CapsuleCollider>();
		capsule.radius = 0.3f;
		capsule.height = 1f;
		capsule.direction = 1;
		GameObject model = World.Child(p, "Model", null, typeof(Animation), typeof(SkinnedMeshRenderer));
		GameObject head = World.Child(model, "Head");
		GameObject bubble = World.Child(p, "SpeechBubble");
		World.Child(bubble, "Text", null, typeof(TextMesh));
		GameObject pumpkin = World.Prefab("PumpkinHead");
		pumpkin.AddComponent<MeshRenderer>();

		Player hero = p.AddComponent<Player>();
		World.Set(hero, "speechBubble", bubble);
		World.Set(hero, "headTranformReference", head.transform);
		World.Set(hero, "pumpkinHeadPrefab", pumpkin);
		// Single-clip fields get the shared clip; each array field below gets a one-element array
		// holding it.
		foreach (string f in new[] { "openDoorSound", "dieSound", "stunSound" }) World.Set(hero, f, Clip);
		foreach (string f in new[] { "jumpSound", "touchGroundSounds", "stickySounds", "oneStarVictorySounds", "twoStarsVictorySounds",
			"threeStarsVictorySounds", "fourStarsVictorySounds", "levelArriveSounds", "slideSounds", "takeItemSounds" })
			World.Set(hero, f, new[] { Clip });
		return p;
	}

	public static GameObject Wall(Vector3 at, Vector3 size, string tag = "Wall")
	{
		// The layer is looked up by the name Wall. The tag defaults to Wall but can be changed,
		// and the box collider's size carries the extent while the scale stays 1.
		GameObject w = World.Make("Wall", tag, typeof(MeshRenderer));
		w.layer = LayerMask.NameToLayer("Wall");
		w.transform.position = at;
		w.AddComponent<BoxCollider>().size = size;
		return w;
	}

}

public class PlayLevelSetupTests
{
	[Fact]
	public void LevelManagerFindsItsSceneThemesItAndBuildsTheMenusUnderTheCamera()
	{
		// Without the accelerometer the desktop rig stays, and no warning or handler exists.
		PlayLevel l = PlayLevel.Load("Level001", accelerometer: false);

		// Level001 is the first level line of the first pack.
		Assert.Equal(0, l.Manager.CurrentLevel);
		Assert.Equal(0, StatsManager.GetCurrentLevel());
		Assert.Equal("Pack0", StatsManager.GetCurrentLevelPackToShow());
		Assert.False(StatsManager.IsLevelLocked("Level001"));

		// Eden theme: wall and grass textures, the backdrop copy, the music.
		Assert.Same(l.Tiles[1], l.Floor.renderer.material.mainTexture);
		Assert.Equal("edenGrass", GameObject.Find("Grass").GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name);
		Assert.NotNull(GameObject.Find("edenBGK(Clone)"));
		Assert.Equal(MusicType.Eden, l.Music.currentMusicType);
		Assert.Equal("EdenTheme", l.Music.Audio2.clip.name);
		Assert.True(l.Music.Audio2.isPlaying);
		Assert.Equal("doorNormal", l.Door.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name);

		// The plane blocks input and fades out over one second, then hides.
		Assert.True(l.Plane.collider.enabled);
		Assert.True(l.Plane.renderer.enabled);
		// Two frames pass before the menus are checked; by then the test expects all four menus to
		// be parented to the camera and their buttons linked.
		Engine.RunFrames(2);
		foreach (string name in new[] { "PauseGUI", "PauseSimpleGUI", "WinGUI", "OptionsGameGUI" })
			Assert.Same(l.Camera.transform, GameObject.Find(name).transform.parent);
		PauseGUI pause = GameObject.Find("PauseGUI").GetComponent<PauseGUI>();
		// CurrentLevel 0 shows as "01", in two digits.
		Assert.Equal("01", Get(pause, "levelText").text);
		Assert.Same(GameObject.Find("PauseSimpleGUI"), pause.ContinueButton.MenuSectionToGo);
		Assert.Same(GameObject.Find("OptionsGameGUI"), pause.OptionsButton.MenuSectionToGo);
		Assert.Same(pause.gameObject, GameObject.Find("OptionsGameGUI/BackButton").GetComponent<ButtonGotoMenuSection>().MenuSectionToGo);
		Assert.Same(pause.gameObject, GameObject.Find("PauseSimpleGUI/PauseMenuButton").GetComponent<ButtonGotoMenuSection>().MenuSectionToGo);

		// Half a second into the fade the plane is still drawn, with alpha under 0.5; after 1.1 s
		// in all, its renderer and collider are both off.
		Engine.RunSeconds(0.5f);
		Assert.True(l.Plane.renderer.enabled);
		Assert.True(l.Plane.renderer.material.color.a < 0.5f);
		Engine.RunSeconds(0.6f);
		Assert.False(l.Plane.renderer.enabled);
		Assert.False(l.Plane.collider.enabled);
	}

	static TextMesh Get(PauseGUI p, string f) { return World.Get<TextMesh>(p, f); }

	[Fact]
	public void EliteLevelUsesGreyShaderCaveTilesAndDarkMusic()
	{
		// Elite scenes read the elite list, where Level081 is the first level.
		PlayLevel l = PlayLevel.Load("Level081", accelerometer: false, levels: "elite_levels.txt");

		Assert.Equal(0, l.Manager.CurrentLevel);
		Assert.False(StatsManager.IsLevelLocked("Level081"));
		// The elite floor takes the cave tiles (Tiles[2]) under the grey shader with a black
		// _GrayColor, and the dark backdrop copy uses the same shader.
		Material wall = l.Floor.renderer.material;
		Assert.Same(l.Tiles[2], wall.mainTexture);
		Assert.Equal("RGB -> Grey Texture", wall.shader.name);
		Assert.Equal(Color.black, wall.GetColor("_GrayColor"));
		Assert.Equal("RGB -> Grey Texture", GameObject.Find("darkBGK(Clone)").GetComponentInChildren<Renderer>().material.shader.name);
		Assert.Equal("DarkTheme", l.Music.Audio2.clip.name);
		Assert.Equal("doorElite", l.Door.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name);
	}

	[Fact]
	public void SceneOutsideTheListKeepsThePreviousLevelAndDecoratesByIt()
	{
		PlayLevel l = PlayLevel.Load("Sandbox", accelerometer: false, extras: _ => StatsManager.SetCurrentLevel(22));
		// Sandbox is not a line of levels.txt, so the manager's CurrentLevel is -1 while
		// StatsManager keeps the 22 set in extras.
		Assert.Equal(-1, l.Manager.CurrentLevel);
		Assert.Equal(22, StatsManager.GetCurrentLevel());
		// Level023 is a Cave level.
		Assert.Same(l.Tiles[2], l.Floor.renderer.material.mainTexture);
		// The text is "00" although StatsManager holds 22; the first test shows "01" for a
		// CurrentLevel of 0, and here CurrentLevel is -1.
		Engine.RunFrames(2);
		Assert.Equal("00", World.Get<TextMesh>(GameObject.Find("PauseGUI").GetComponent<PauseGUI>(), "levelText").text);
	}
}

public class PlayLevelTiltTests
{
	[Fact]
	public void AccelerometerSetsGravityAndDeviceTiltRemovesTheDesktopRig()
	{
		// The sleep timeout starts at the system setting so the switch to NeverSleep after loading
		// can be seen; pausing later restores it.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		PlayLevel l = PlayLevel.Load();
		Engine.RunFrames(1);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		// Rig == null uses Unity's equality, which treats a destroyed object as null.
		Assert.True(l.Rig == null, "the desktop rig is removed on the iPhone");
		Assert.NotNull(l.Camera.GetComponent<AccelerometerHandler>());

		// At (0.5, -0.5, 0) neither axis is in the dead zone and the length 0.71 is under 1.
		// Gravity is therefore 0.5 × 9.81 = 4.905 on X and -4.905 on Y, checked to one decimal.
		Input.SetAcceleration(new Vector3(0.5f, -0.5f, 0f));
		Engine.RunFrames(4);
		Assert.Equal(4.9f, Physics.gravity.x, 1);
		Assert.Equal(-4.9f, Physics.gravity.y, 1);

		Engine.Pause(true);
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
	}

	/// <summary>
	/// Traces: in the first row 0.05 is inside the dead zone, so X is 0 and Y is -0.8 × 9.81 =
	/// -7.848. In the second, |z| 0.4 makes the axes 1.0 and -1.0, length 1.414, cut to 9.81, so
	/// each is 9.81 / 1.414 = 6.937. In the third, X and Y are both in the dead zone, so gravity is
	/// zero.
	/// </summary>
	[Theory]
	// Within the 0.1 dead zone an axis gives no pull.
	[InlineData(0.05f, -0.8f, 0f, 0f, -7.848f)]
	// |z| adds to each live axis; past length 1 the pull is cut to 9.81.
	[InlineData(0.6f, -0.6f, 0.4f, 6.937f, -6.937f)]
	[InlineData(-0.08f, 0.09f, 0.9f, 0f, 0f)]
	public void AccelerometerDeadZoneAndClamp(float x, float y, float z, float gx, float gy)
	{
		PlayLevel.Load();
		Input.SetAcceleration(new Vector3(x, y, z));
		Engine.RunFrames(4);
		Assert.Equal(gx, Physics.gravity.x, 2);
		Assert.Equal(gy, Physics.gravity.y, 2);
	}

	[Fact]
	public void FlatDeviceFreezesTheGameBehindTheTiltWarningUntilHeldUpright()
	{
		PlayLevel l = PlayLevel.Load();
		l.Spawn();
		Renderer warning = GameObject.FindGameObjectWithTag("WarningTexture").renderer;
		// Mostly along -Z, the reading of a device lying flat. 1 s is below the 1.25 s needed and
		// 1.5 s is past it; at that point the warning shows, time stops, and the shown counter is
		// saved as 1.
		Input.SetAcceleration(new Vector3(0f, -0.3f, -0.95f));
		Engine.RunSeconds(1f);
		Assert.False(warning.enabled, "the device must lie flat for 1.25 s first");
		Engine.RunSeconds(0.5f);
		Assert.True(warning.enabled);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("WarningScreenShownTimes", 0));

		// Back upright; after 2.5 s the warning is gone and time runs at full rate again.
		Input.SetAcceleration(new Vector3(0f, -1f, 0f));
		Engine.RunSeconds(2.5f);
		Assert.False(warning.enabled);
		Assert.Equal(1f, Time.timeScale);
	}
}
