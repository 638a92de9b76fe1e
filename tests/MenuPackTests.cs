/*
 * Tests the level pack screens that LevelPacksGenerator and EliteLevelPacksGenerator build on the
 * main menu: slot contents, medal counts and pack unlocking, paging between packs, and loading a
 * level from a slot. Progress is seeded through MenuKit.Played and StatsManager before
 * LoadMainMenu, since the packs are built as the scene wakes. Slots are then reached by pack index
 * and level name through MenuKit.Pack and Slot, and medal totals are checked against
 * StatsManager's counters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuPackTests
{
	static string[] Levels(int first, int last)
	{
		// Builds zero-padded names: Levels(1, 14) gives fourteen names, Level001 to Level014.
		return Enumerable.Range(first, last - first + 1).Select(i => "Level" + i.ToString("D3")).ToArray();
	}

	static Texture Tex(GameObject slot, string child)
	{
		// Returns the main texture of the named child's material, which the tests expect to be
		// null for a trophy with no medal.
		return slot.transform.Find(child).renderer.material.mainTexture;
	}

	[Fact]
	public void FirstRunBuildsThePacksWithOnlyTheFirstLevelOpen()
	{
		World.Fresh();
		MenuKit m = MenuKit.LoadMainMenu(k => {
			// Created inside the scene builder, before the levels section and its generator wake.
			World.Make("PackScore", "TotalScore_PackSelector", typeof(MeshRenderer), typeof(TextMesh));
			World.Make("ThemeMenuGUI", null, typeof(ThemeMenuGUI));
		});
		Engine.RunFrames(2);

		// Slot counts per pack: 20 in the first pack and 10 in each of the other six; each pack
		// also holds one NagScreen child.
		int[] slots = { 20, 10, 10, 10, 10, 10, 10 };
		for (int i = 0; i < 7; i++) Assert.Equal(slots[i] + 1, m.Pack(i).childCount);   // slots and the NagScreen
		GameObject first = m.Slot(0, "Level001"), second = m.Slot(0, "Level002");
		Assert.Equal("1", first.GetComponentInChildren<TextMesh>().text);
		Assert.False(first.GetComponent<ButtonDoLevelAction>().Locked);
		Assert.Equal("played0", Tex(first, "Model").name);
		// A locked level shows no number, uses the locked texture and hides its trophies.
		Assert.Equal("", second.GetComponentInChildren<TextMesh>().text);
		Assert.True(second.GetComponent<ButtonDoLevelAction>().Locked);
		Assert.Equal("locked0", Tex(second, "Model").name);
		Assert.False(second.transform.Find("Trophy1").renderer.enabled);
		// Later packs stay hidden behind the medal screen: 0 of the 43 medals (70% of Eden's 62).
		Assert.False(m.Slot(1, "Level021").activeSelf);
		Assert.True(m.Pack(1).Find("NagScreen").gameObject.activeSelf);
		Assert.Equal("000/043", m.Pack(1).Find("NagScreen/ScoreText/Score").GetComponent<TextMesh>().text);

		// A first run writes the defaults: music and sound on, rater count 1, not rated, and the
		// first-run flag cleared.
		Assert.Equal(1, PlayerPrefs.GetInt("MusicON"));
		Assert.Equal(1, PlayerPrefs.GetInt("SoundON"));
		Assert.Equal(1, PlayerPrefs.GetInt("AppRaterNumber"));
		Assert.Equal(0, PlayerPrefs.GetInt("RatedApp", -1));
		Assert.False(StatsManager.GetIsFirstTimePlaying());
		// Totals are three-digit, zero-padded counts over 248.
		Assert.Equal("000/248", GameObject.FindWithTag("TotalScore").GetComponent<TextMesh>().text);
		Assert.Equal("000/248", GameObject.FindWithTag("TotalScore_PackSelector").GetComponent<TextMesh>().text);
		Assert.Equal(Vector3.zero, m.Levels.transform.localScale);
	}

	[Theory]
	[InlineData(42)]
	[InlineData(43)]
	public void MedalsShowPerSlotAndOpenTheNextPackAtItsThreshold(int medals)
	{
		World.Fresh();
		// Fourteen levels at three medals give 42, and Level015 adds medals - 42, that is 0 or 1.
		// So the totals are 42 and 43, just below and exactly at the threshold of 43.
		MenuKit.Played(3, Levels(1, 14));
		MenuKit.Played(medals - 42, "Level015");
		StatsManager.SetHasMedalBigCoin("Level001", true);
		MenuKit m = MenuKit.LoadMainMenu(k => {
			World.Make("PackScore", "TotalScore_PackSelector", typeof(MeshRenderer), typeof(TextMesh));
			World.Make("ThemeMenuGUI", null, typeof(ThemeMenuGUI));
		});
		Engine.RunFrames(2);
		Assert.Equal(medals.ToString("D3") + "/248", GameObject.FindWithTag("TotalScore_PackSelector").GetComponent<TextMesh>().text);

		// Level001: 3 medals, one of them the big coin.
		GameObject first = m.Slot(0, "Level001");
		// The big coin shows on Trophy4 and the other two medals on Trophy1 and Trophy2, leaving
		// Trophy3 without a texture.
		Assert.Equal("medal1", Tex(first, "Trophy4").name);
		Assert.Equal("medal1", Tex(first, "Trophy1").name);
		Assert.Equal("medal1", Tex(first, "Trophy2").name);
		Assert.Null(Tex(first, "Trophy3"));
		// Level015 is a big-star level: its fourth trophy shows even without medals.
		Assert.True(m.Slot(0, "Level015").transform.Find("Trophy4").renderer.enabled);
		Assert.False(m.Slot(0, "Level014").transform.Find("Trophy4").renderer.enabled);

		// At 43 medals pack 1 opens, its NagScreen hides and the current theme page becomes 1;
		// pack 2 stays closed in both cases.
		bool open = medals >= 43;
		Assert.Equal(open, m.Slot(1, "Level021").activeSelf);
		Assert.Equal(!open, m.Pack(1).Find("NagScreen").gameObject.activeSelf);
		Assert.False(m.Slot(2, "Level031").activeSelf);
		Assert.Equal(medals, StatsManager.AllObtainedMedals);
		Assert.Equal(43, StatsManager.RequiredMedalsEden);
		Assert.Equal(open ? 1 : 0, StatsManager.GetCurrentPageTheme());
	}

	[Fact]
	public void ContinueOpensThePackInPlayAndNextAndPreviousSlideThePacks()
	{
		World.Fresh();
		// Progress on Level002 enables Continue, which opens the levels section at pack 0 with the
		// Eden backdrop.
		MenuKit.Played(3, "Level002");
		MenuKit m = MenuKit.LoadMainMenu();
		Engine.RunSeconds(2.1f);
		World.Tap(m.Continue);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.Levels));
		Assert.Equal(Vector3.zero, m.Pack(0).position);
		GameObject next = m.Levels.transform.Find("NextButton").gameObject, previous = m.Levels.transform.Find("PreviousButton").gameObject;
		Assert.Equal("Pack1", next.GetComponent<ButtonGotoLevelPack>().LevelPackName);
		Assert.Same(m.EdenBgk, m.Background.renderer.material.mainTexture);

		// Next brings pack 1 to the origin within 0.6 s, switches to the cave backdrop and
		// retargets the arrows to Pack0 and Pack2. Back on the first pack, the Previous arrow's
		// renderer is off.
		World.Tap(next);
		Engine.RunSeconds(0.6f);
		Assert.Equal(Vector3.zero, m.Pack(1).position);
		Assert.NotEqual(Vector3.zero, m.Pack(0).position);
		Assert.Same(m.CaveBgk, m.Background.renderer.material.mainTexture);
		Assert.Equal("Pack0", previous.GetComponent<ButtonGotoLevelPack>().LevelPackName);
		Assert.Equal("Pack2", next.GetComponent<ButtonGotoLevelPack>().LevelPackName);
		Assert.True(previous.renderer.enabled);

		World.Tap(previous);
		Engine.RunSeconds(0.6f);
		Assert.Equal(Vector3.zero, m.Pack(0).position);
		Assert.Same(m.EdenBgk, m.Background.renderer.material.mainTexture);
		Assert.False(previous.renderer.enabled);
	}

	[Fact]
	public void ResetPacksCountsTheThemeMedalsAfresh()
	{
		World.Fresh();
		MenuKit.Played(3, "Level001");
		MenuKit m = MenuKit.LoadMainMenu();
		Engine.RunFrames(2);
		// Called again after the initial build; twelve frames later the Eden count is still 3, not
		// added to, and the requirement is still 43.
		m.Packs.ResetPacks();
		Engine.RunFrames(12);
		Assert.Equal(3, StatsManager.ObtainedMedalsEden);
		Assert.Equal(43, StatsManager.RequiredMedalsEden);
	}

	[Fact]
	public void LevelPackManagerCountsMedalsPerPack()
	{
		World.Fresh();
		MenuKit.Played(3, "Level001", "Level002");
		MenuKit.Played(2, "Level021");
		MenuKit.Played(1, "Level075");
		// Built inactive so levelList is set before it wakes. Activating it fills the static
		// totals at once, with no frame run.
		GameObject go = MenuKit.Obj("LevelPackManager", null, Vector3.zero, typeof(LevelPackManager));
		World.Set(go.GetComponent<LevelPackManager>(), "levelList", World.Data("levels.txt"));
		go.SetActive(true);
		// levels.txt yields seven packs. Level001 and Level002 count for Eden (6), Level021 for
		// caves (2) and Level075 for the centre (1), 9 in all.
		Assert.Equal(7, LevelPackManager.LevelPacks.Count);
		Assert.Equal(6, StatsManager.ObtainedMedalsEden);
		Assert.Equal(2, StatsManager.ObtainedMedalsCaves);
		Assert.Equal(1, StatsManager.ObtainedMedalsCenter);
		Assert.Equal(9, StatsManager.AllObtainedMedals);

		// A recount after a level is won does not add to the old totals.
		MenuKit.Played(3, "Level021");
		LevelPackManager.RecalculateMedalsObtained();
		Assert.Equal(3, StatsManager.ObtainedMedalsCaves);
		Assert.Equal(10, StatsManager.AllObtainedMedals);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EliteButtonOpensTheElitePacksOnlyWithEveryEdenMedal(bool allEden)
	{
		World.Fresh();
		// With allEden, 18 levels at 3 plus Level005 and Level015 at 4 give 62, every Eden medal;
		// otherwise 20 levels at 2 give 40.
		MenuKit.Played(allEden ? 3 : 2, Levels(1, 20));
		MenuKit.Played(allEden ? 4 : 2, "Level005", "Level015");
		MenuKit m = MenuKit.LoadMainMenu();
		Engine.RunSeconds(2.1f);
		// The elite pack has 10 slots; its first slot, Level081, is open with number 1 and the
		// next is locked, whatever the Eden medals.
		Assert.Equal(10, m.Elite.transform.Find("Pack0").childCount);
		Assert.Equal("1", m.Elite.transform.Find("Pack0/Level081").GetComponentInChildren<TextMesh>().text);
		Assert.True(m.Elite.transform.Find("Pack0/Level082").GetComponent<ButtonDoLevelAction>().Locked);

		World.Tap(m.LevelsButton);
		Engine.RunSeconds(1f);
		Assert.True(MenuKit.Shown(m.ThemeMenu));
		// The elite button goes to EliteLockedMenu unless every Eden medal is held. In that case
		// it opens the elite packs on the dark backdrop with the greyscale shader.
		World.Tap(m.EliteButton);
		Engine.RunSeconds(1f);
		Assert.Equal(!allEden, MenuKit.Shown(m.EliteLockedMenu));
		Assert.Equal(allEden, MenuKit.Shown(m.Elite));
		if (allEden) {
			Assert.Equal(Vector3.zero, m.Elite.transform.Find("Pack0").position);
			Assert.Same(m.DarkBgk, m.Background.renderer.material.mainTexture);
			Assert.Equal("RGB -> Grey Texture", m.Background.renderer.material.shader.name);
		}
	}

	[Fact]
	public void ElitePacksBuildAndHideWithoutAThemeButton()
	{
		World.Fresh();
		MenuKit m = MenuKit.LoadMainMenu();
		EliteLevelPacksGenerator elite = m.Elite.GetComponent<EliteLevelPacksGenerator>();
		// With no theme button, a direct Awake call still leaves the elite section scaled to zero.
		World.Set(elite, "eliteThemeLevelMenuButton", null);
		elite.Awake();
		Assert.Equal(Vector3.zero, m.Elite.transform.localScale);
	}

	/// <summary>
	/// Cases: an open first-pack level loads its own scene and stores 0; Level021 in pack 1 loads
	/// Cutscene_2 and stores 20; a locked Level002 loads nothing and the menu stays.
	/// </summary>
	[Theory]
	[InlineData("Level001", 0, "Level001", 0)]
	[InlineData("Level021", 1, "Cutscene_2", 20)]
	[InlineData("Level002", 0, null, 0)]
	public void SlotTapStoresTheLevelAndLoadsItsSceneAfterTheFade(string level, int pack, string scene, int number)
	{
		World.Fresh();
		MenuKit.Played(3, Levels(1, 15));
		// Played(0) unlocks Level021 with no medals; in the other cases Level002 is locked again
		// after being marked played.
		if (pack == 1) MenuKit.Played(0, "Level021");
		else StatsManager.SetLevelLocked("Level002", true);
		// Makes the menu open on the levels section, at the pack named in CurrentPack.
		StatsManager.SetShowLevelMenuPack(true);
		MenuKit m = MenuKit.LoadMainMenu();
		Engine.RunSeconds(2.1f);
		Assert.Equal("Pack" + pack, PlayerPrefs.GetString("CurrentPack"));
		Assert.Equal(Vector3.zero, m.Pack(pack).position);

		World.Tap(m.Slot(pack, level));
		// At 1.5 s the fade plane is visible only when a scene will load, and the menu is still
		// loaded; the load comes within the next second.
		Engine.RunSeconds(1.5f);
		Assert.Equal(scene != null, m.Transition.renderer.enabled);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Engine.RunSeconds(1f);
		Assert.Equal(scene ?? "MainMenu", Application.loadedLevelName);
		Assert.Equal(scene != null ? number : 0, StatsManager.GetCurrentLevel());
	}

	[Fact]
	public void LoadLevelMenuButtonStoresItsLevelNumberAndLoadsItsScene()
	{
		World.Fresh();
		MenuKit m = MenuKit.LoadMainMenu(k =>
			MenuKit.Button("Intro", k.MainMenu.transform, new Vector3(300, 0, 0), typeof(MenuButton),
				"type", MenuButtonType.LoadLevel, "typeParameters", "Cutscene_Intro", "levelNumber", 5));
		Engine.RunSeconds(2.1f);
		World.Tap(m.MainMenu.transform.Find("Intro").gameObject);
		// The level number is stored and Continue's collider disabled by the tap itself, before
		// any frame runs.
		Assert.Equal(5, StatsManager.GetCurrentLevel());
		Assert.False(m.Continue.collider.enabled);
		Engine.RunSeconds(1.5f);
		Assert.Equal(1f, m.Transition.renderer.material.color.a, 2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// RunUntil returns true once the cutscene has loaded within its limit of 60.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Cutscene_Intro", 60));
	}
}
