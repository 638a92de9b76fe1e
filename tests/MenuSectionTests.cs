/*
 * Builds the main menu scene for the menu tests, and checks moves between sections, CheckData
 * routing, back buttons that remember the section left, URL and message buttons, and
 * press-then-release taps. LoadMainMenu registers a builder for the MainMenu scene, loads it and
 * runs one frame. The builder creates sections, buttons, slot and nag prefabs and both pack
 * generators, lets the caller's callback add more, and last activates the levels section.
 * Components go onto inactive objects and their private fields are set with World.Set first, so
 * they are in place when each object wakes.
 */
using System;
using UnityEngine;
using Xunit;

/// The main menu scene as the menu jobs need it (placeholder art).
public class MenuKit
{
	/// <summary>
	/// Replaced by each build and returned by LoadMainMenu, so it always refers to the latest load.
	/// </summary>
	public static MenuKit Scene;    // the last main menu built
	/// <summary>
	/// Counts builds across loads, so a test can tell that an action reloaded the menu.
	/// </summary>
	public static int Builds;
	public GameObject MainMenu, ThemeMenu, WarningMenu, AppRaterMenu, EliteLockedMenu, Levels, Elite;
	public GameObject Continue, NewGame, LevelsButton, EliteButton, Background, Transition;
	public LevelPacksGenerator Packs;
	public Texture2D EdenBgk = new Texture2D(1, 1), CaveBgk = new Texture2D(1, 1), DarkBgk = new Texture2D(1, 1);
	/// <summary>
	/// Center is the middle of the view of the camera at (512, -384) with orthographic size 384;
	/// Away parks hidden sections out of view.
	/// </summary>
	public static readonly Vector3 Center = new Vector3(512, -384, 0), Away = new Vector3(10000, 10000, 0);

	// An inactive object (fields can be set before Awake; Activate wakes it).
	public static GameObject Obj(string name, Transform parent, Vector3 local, params Type[] types)
	{
		GameObject go = new GameObject(name);
		// Deactivated before components are added, so none of them wakes until Activate or
		// SetActive(true).
		go.SetActive(false);
		go.transform.parent = parent;
		go.transform.localPosition = local;
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	public static void Activate(GameObject go)
	{
		// Children are set active while the root is still inactive, so nothing wakes until the
		// root itself is switched on and the whole tree wakes together.
		foreach (Transform t in go.transform) Activate(t.gameObject);
		go.SetActive(true);
	}

	// A button: placeholder model, collider, the button component with its fields set before Awake.
	public static GameObject Button(string name, Transform parent, Vector3 local, Type type, params object[] fields)
	{
		GameObject go = Obj(name, parent, local, typeof(MeshRenderer), typeof(BoxCollider), type);
		// A 60 by 60 collider fits the menu camera, whose view spans hundreds of units.
		go.GetComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		// The fields array alternates a field name and its value, and is applied to the button
		// component before it wakes.
		World.Set(go.GetComponent(type), fields);
		go.SetActive(true);
		return go;
	}

	public static GameObject Section(string name, bool shown)
	{
		GameObject go = World.Make(name, "MenuSection");
		// Shown sections get Center and scale 1, hidden ones Away and scale 0: the pair that Shown
		// checks.
		go.transform.position = shown ? Center : Away;
		go.transform.localScale = shown ? Vector3.one : Vector3.zero;
		return go;
	}

	static Texture2D[] Textures(string prefix, int n)
	{
		Texture2D[] list = new Texture2D[n];
		// Names are the prefix plus the index, for example played0 to played6 for n = 7, and the
		// tests compare textures by these names.
		for (int i = 0; i < n; i++) { list[i] = new Texture2D(1, 1); list[i].name = prefix + i; }
		return list;
	}

	// Loads the main menu scene, building it through the registered scene builder.
	public static MenuKit LoadMainMenu(Action<MenuKit> extra = null)
	{
		// The callback runs after Build but before the levels section is activated, so anything it
		// adds or sets is in place when the pack generator wakes.
		Engine.RegisterScene("MainMenu", () => { Scene = new MenuKit(); Scene.Build(); extra?.Invoke(Scene); Activate(Scene.Levels); });
		Application.LoadLevel("MainMenu");
		// One frame lets the load run the builder before Scene is returned.
		Engine.RunFrames(1);
		return Scene;
	}

	void Build()
	{
		Builds++;
		World.OrthoCamera(new Vector3(512, -384, -100), 384);
		World.Make("AudioManager", null, typeof(AudioManager));
		Background = World.Make("Background", null, typeof(MeshRenderer));
		GameObject bgk = Obj("MainMenuBGK", null, Vector3.zero, typeof(MainMenuBGK));
		World.Set(bgk.GetComponent<MainMenuBGK>(), "bgk1", Background, "edenBGK", EdenBgk, "caveBGK", CaveBgk, "darkBGK", DarkBgk);
		bgk.SetActive(true);
		World.Make("TotalScore", "TotalScore", typeof(MeshRenderer), typeof(TextMesh));
		Transition = World.Make("Transition", "TransitionTexture", typeof(MeshRenderer), typeof(SphereCollider));
		// The transition plane starts off to the side with its renderer and collider disabled;
		// tests read its renderer to see whether a fade has started.
		Transition.transform.position = new Vector3(-2000, 0, -50);
		Transition.renderer.enabled = Transition.collider.enabled = false;

		MainMenu = Section("MainMenu", true);
		ThemeMenu = Section("ThemeMenu", false);
		WarningMenu = Section("WarningMenu", false);
		AppRaterMenu = Section("AppRaterMenu", false);
		EliteLockedMenu = Section("EliteLockedMenu", false);
		Levels = Section("ThemeLevelsMenu", false);
		Continue = Button("ContinueButton", MainMenu.transform, new Vector3(-300, 100, 0), typeof(ButtonGotoMenuSection),
			"buttonTag", "ButtonContinue", "menuSectionToGo", Levels);
		Continue.tag = "ContinueButton";
		NewGame = Button("NewGameButton", MainMenu.transform, new Vector3(-300, 0, 0), typeof(NewGameCheckData), "themeMenu", ThemeMenu, "warningMenu", WarningMenu);
		// The tests expect NewGameCheckData to point this component's MenuSectionToGo at ThemeMenu
		// or WarningMenu, depending on progress.
		NewGame.AddComponent<ButtonGotoMenuSection>();
		LevelsButton = Button("LevelsButton", MainMenu.transform, new Vector3(-300, -100, 0), typeof(MenuButton),
			"type", MenuButtonType.GotoRoot, "typeParameters", "ThemeMenu");

		// Theme buttons: one per pack (the first is the Eden one), and the elite button.
		ButtonGotoLevelPack[] themes = new ButtonGotoLevelPack[7];
		for (int i = 0; i < 7; i++)
			themes[i] = Button(i == 0 ? "ButtonThemeEden" : "ButtonTheme" + i, ThemeMenu.transform, new Vector3(-300 + 100 * i, 0, 0),
				typeof(ButtonGotoLevelPack), "levelPackName", "Pack" + i).GetComponent<ButtonGotoLevelPack>();
		// The elite button carries several button components, all configured while it is inactive;
		// its section target starts as EliteLockedMenu.
		EliteButton = Obj("ButtonThemeElite", ThemeMenu.transform, new Vector3(0, -200, 0), typeof(MeshRenderer), typeof(BoxCollider),
			typeof(ButtonGotoMenuSection), typeof(ButtonGotoLevelPack), typeof(ButtonSendMessage), typeof(ButtonThemeElite));
		EliteButton.GetComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		World.Set(EliteButton.GetComponent<ButtonGotoMenuSection>(), "menuSectionToGo", EliteLockedMenu);
		World.Set(EliteButton.GetComponent<ButtonGotoLevelPack>(), "levelPackName", "Elite");
		EliteButton.SetActive(true);

		// Prefabs: a level slot and the need-more-medals screen.
		GameObject slot = Obj("Slot", null, Vector3.zero, typeof(BoxCollider), typeof(ButtonDoLevelAction));
		slot.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		// Each slot loads its own specific level when tapped.
		World.Set(slot.GetComponent<ButtonDoLevelAction>(), "action", LoadLevelAction.LoadSpecificLevel);
		Obj("Model", slot.transform, Vector3.zero, typeof(MeshRenderer));
		Obj("LevelNumber", slot.transform, Vector3.zero, typeof(MeshRenderer), typeof(TextMesh));
		for (int i = 1; i <= 4; i++) Obj("Trophy" + i, slot.transform, Vector3.zero, typeof(MeshRenderer));
		// The slot tree is woken before MakePrefab, as the nag screen is below.
		Activate(slot);
		Engine.MakePrefab(slot);
		GameObject nag = Obj("NagScreen", null, Vector3.zero);
		Obj("Score", Obj("ScoreText", nag.transform, Vector3.zero).transform, Vector3.zero, typeof(MeshRenderer), typeof(TextMesh));
		Activate(nag);
		Engine.MakePrefab(nag);
		// RemoveAds starts at Away and is handed to the pack generator together with the two pack
		// popups.
		GameObject removeAds = Obj("RemoveAds", null, Away, typeof(MeshRenderer), typeof(BoxCollider), typeof(ButtonPurchasePack), typeof(ButtonGotoMenuSection));
		Obj("Price", Obj("Text", removeAds.transform, Vector3.zero, typeof(MeshRenderer)).transform, Vector3.zero, typeof(MeshRenderer), typeof(TextMesh));
		Activate(removeAds);

		Elite = Section("ThemeLevelsMenuElite", false);
		// Kept inactive while its arrows and generator are added, so the generator's fields are
		// set before it wakes on SetActive(true).
		Elite.SetActive(false);
		Button("PreviousButton", Elite.transform, new Vector3(-450, 0, 0), typeof(ButtonGotoLevelPack));
		Button("NextButton", Elite.transform, new Vector3(450, 0, 0), typeof(ButtonGotoLevelPack));
		World.Set(Elite.AddComponent<EliteLevelPacksGenerator>(), "levelSlotPrefab", slot, "levelList", World.Data("elite_levels.txt"),
			"specialStarsLevelList", World.Data("special_stars.txt"), "medalsTextures", Textures("medal", 2),
			"eliteThemeLevelMenuButton", EliteButton.GetComponent<ButtonGotoLevelPack>());
		Elite.SetActive(true);

		// Left inactive here; LoadMainMenu activates it after the caller's callback.
		Levels.SetActive(false);
		Button("PreviousButton", Levels.transform, new Vector3(-450, 0, 0), typeof(ButtonGotoLevelPack));
		Button("NextButton", Levels.transform, new Vector3(450, 0, 0), typeof(ButtonGotoLevelPack));
		// Seven played and seven locked textures, one of each per pack, and two medal textures.
		World.Set(Packs = Levels.AddComponent<LevelPacksGenerator>(), "levelSlotPrefab", slot, "levelList", World.Data("levels.txt"),
			"specialStarsLevelList", World.Data("special_stars.txt"), "packPlayedLevelTexture", Textures("played", 7),
			"packLockedLevelTexture", Textures("locked", 7), "medalsTextures", Textures("medal", 2), "themeLevelMenuButton", themes,
			"nagScreenNeedMedalsPrefab", nag, "unlockRemoveAdsStoreSelect", removeAds,
			"unlockPack01PackSelect", Obj("Pack01Popup", Levels.transform, Away, typeof(BoxCollider), typeof(MeshRenderer)),
			"unlockPack02PackSelect", Obj("Pack02Popup", Levels.transform, Away, typeof(BoxCollider), typeof(MeshRenderer)));
	}

	/// <summary>
	/// Packs are children named Pack0 upward under the levels section, and slots inside them are
	/// named after their levels.
	/// </summary>
	public Transform Pack(int i) { return Levels.transform.Find("Pack" + i); }
	public GameObject Slot(int pack, string level) { return Pack(pack).Find(level).gameObject; }

	// Marks levels played and unlocked with the given medal count.
	public static void Played(int medals, params string[] levels)
	{
		// Each level is unlocked and given the medal count; a count of 0 still unlocks it.
		foreach (string level in levels) {
			StatsManager.SetLevelLocked(level, false);
			StatsManager.SetNumberOfMedalsLevel(level, medals);
		}
	}

	public static bool Shown(GameObject section)
	{
		// Both the exact position and unit scale are required, so a section still moving or
		// scaling counts as hidden.
		return section.transform.position == Center && section.transform.localScale == Vector3.one;
	}
}

public class MenuSectionTests
{
	[Fact]
	public void NewGameOpensTheThemeMenuAndBackGoesToTheRoot()
	{
		World.Fresh();
		MenuKit m = MenuKit.LoadMainMenu(k =>
			MenuKit.Button("Back", k.ThemeMenu.transform, new Vector3(300, -200, 0), typeof(MenuButton),
				"type", MenuButtonType.GotoRoot, "typeParameters", "MainMenu"));
		Engine.RunSeconds(2.1f);    // the menu fades in with its buttons off
		World.Tap(m.NewGame);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.ThemeMenu));
		// The section left is moved to Away and scaled to zero.
		Assert.Equal(MenuKit.Away, m.MainMenu.transform.position);
		Assert.Equal(Vector3.zero, m.MainMenu.transform.localScale);

		World.Tap(m.ThemeMenu.transform.Find("Back").gameObject);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.MainMenu));
		Assert.Equal(MenuKit.Away, m.ThemeMenu.transform.position);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CheckDataAndNewGamePickTheirSectionByProgress(bool played)
	{
		World.Fresh();
		// Medals on Level002 count as progress. Without them the game counts as new, Continue is
		// locked and New Game goes straight to the theme menu.
		if (played) MenuKit.Played(3, "Level002");
		MenuKit m = MenuKit.LoadMainMenu(k => {
			MenuKit.Section("NewGameMenu", false);
			MenuKit.Section("ContinueMenu", false);
			// CheckData takes two section names separated by a comma: the first is shown for a new
			// game, the second otherwise.
			MenuKit.Button("Check", k.MainMenu.transform, new Vector3(300, 0, 0), typeof(MenuButton),
				"type", MenuButtonType.CheckData, "typeParameters", "NewGameMenu,ContinueMenu");
		});
		Engine.RunSeconds(2.1f);
		Assert.Equal(!played, StatsManager.IsNewGame());
		Assert.Equal(!played, m.Continue.GetComponent<ButtonGotoMenuSection>().Locked);
		Assert.Same(played ? m.WarningMenu : m.ThemeMenu, m.NewGame.GetComponent<ButtonGotoMenuSection>().MenuSectionToGo);

		World.Tap(m.MainMenu.transform.Find("Check").gameObject);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(GameObject.Find(played ? "ContinueMenu" : "NewGameMenu")));
		Assert.Equal(Vector3.zero, GameObject.Find(played ? "NewGameMenu" : "ContinueMenu").transform.localScale);
		Assert.Equal(Vector3.zero, m.MainMenu.transform.localScale);
	}

	[Fact]
	public void TheSectionLeftBecomesTheBackButtonsTarget()
	{
		World.Fresh();
		GameObject back = null;
		MenuKit m = MenuKit.LoadMainMenu(k => {
			GameObject options = MenuKit.Section("OptionsMenu", false);
			back = MenuKit.Button("Back", options.transform, new Vector3(300, -200, 0), typeof(ButtonGotoMenuSection));
			back.AddComponent<ButtonGotoLevelPack>();
			// The Options tap sends SetAsPreviousMenu up to this component, which points the back
			// button at the main menu and disables the back button's pack component.
			SetPreviousMenu previous = k.MainMenu.AddComponent<SetPreviousMenu>();
			previous.ButtonToSetPreviousMenu = back.GetComponent<ButtonGotoMenuSection>();
			previous.ButtonToSetPreviousLevelPack = back.GetComponent<ButtonGotoLevelPack>();
			MenuKit.Button("Options", k.MainMenu.transform, new Vector3(300, 0, 0), typeof(MenuButton), "type", MenuButtonType.GotoRoot,
				"typeParameters", "OptionsMenu", "sendMessageUpwardsFunction", "SetAsPreviousMenu");
		});
		Engine.RunSeconds(2.1f);
		World.Tap(m.MainMenu.transform.Find("Options").gameObject);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(GameObject.Find("OptionsMenu")));
		Assert.Same(m.MainMenu, back.GetComponent<ButtonGotoMenuSection>().MenuSectionToGo);
		Assert.False(back.GetComponent<ButtonGotoLevelPack>().enabled);

		World.Tap(back);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.MainMenu));
		Assert.Equal(Vector3.zero, GameObject.Find("OptionsMenu").transform.localScale);
	}

	/// <summary>
	/// An empty URL opens nothing and leaves LastOpenedURL null.
	/// </summary>
	[Theory]
	[InlineData("https://example.org/game", "https://example.org/game")]
	[InlineData("", null)]
	public void OpenUrlButtonOpensItsUrl(string url, string opened)
	{
		World.Fresh();
		// Size 100 keeps the 60-unit button at the origin under the tap point.
		World.OrthoCamera(new Vector3(0, 0, -10), 100);
		GameObject button = MenuKit.Button("Site", null, Vector3.zero, typeof(ButtonOpenURL), "url", url);
		Engine.RunFrames(1);
		World.Tap(button);
		Assert.Equal(opened, Application.LastOpenedURL);
	}

	class Receiver : MonoBehaviour
	{
		public int Calls;
		/// <summary>
		/// Private, so it is reached only through SendMessage by name.
		/// </summary>
		void Ring() { Calls++; }
	}

	/// <summary>
	/// The button itself always gets one call; Broadcast also reaches its child and Upwards also
	/// its parent, while Normal reaches neither.
	/// </summary>
	[Theory]
	[InlineData(SendMessageType.Normal, 0, 1, 0)]
	[InlineData(SendMessageType.Broadcast, 0, 1, 1)]
	[InlineData(SendMessageType.Upwards, 1, 1, 0)]
	public void SendMessageButtonReachesItsReceivers(SendMessageType type, int parentCalls, int selfCalls, int childCalls)
	{
		World.Fresh();
		World.OrthoCamera(new Vector3(0, 0, -10), 100);
		GameObject parent = World.Make("Panel", null, typeof(Receiver));
		GameObject button = MenuKit.Button("Bell", parent.transform, Vector3.zero, typeof(ButtonSendMessage),
			"messageType", type, "message", "Ring");
		button.AddComponent<Receiver>();
		// Created at the root, then parented under the button so Find can reach it by name.
		World.Make("Child", null, typeof(Receiver)).transform.parent = button.transform;
		Engine.RunFrames(1);
		World.Tap(button);
		Assert.Equal(parentCalls, parent.GetComponent<Receiver>().Calls);
		Assert.Equal(selfCalls, button.GetComponent<Receiver>().Calls);
		Assert.Equal(childCalls, button.transform.Find("Child").GetComponent<Receiver>().Calls);
	}

	[Fact]
	public void AButtonFiresOnlyOnAReleaseThatFollowsAPressOnIt()
	{
		World.Fresh();
		World.OrthoCamera(new Vector3(0, 0, -10), 100);
		GameObject button = MenuKit.Button("Bell", null, Vector3.zero, typeof(ButtonSendMessage), "messageType", SendMessageType.Normal, "message", "Ring");
		Receiver bell = button.AddComponent<Receiver>();
		Engine.RunFrames(1);
		// 80 units to the right lies outside the 60-unit collider centred at the origin.
		Vector2 on = World.ScreenPoint(Vector3.zero), beside = World.ScreenPoint(new Vector3(80, 0, 0));
		World.Tap(button);
		// A press beside the button that is released on it does not fire, so the count stays at
		// one from the tap.
		World.Slide(beside, on);
		Assert.Equal(1, bell.Calls);
		// A press that slides off the button is dropped too.
		World.Slide(on, beside);
		World.Slide(beside, on);
		Assert.Equal(1, bell.Calls);
	}
}
