/*
 * Builds cutscene scenes by reflection and checks how each one plays, reports progress, and hands
 * on to the next scene. ProgressCutscene.Build fills every public field of the given cutscene type
 * by its type or name while the cutscene's object is inactive, then activates it. Load registers
 * that builder under a scene name, sets the current level and the medals saved on Level001, and
 * loads the scene. The tests drive the engine until the loaded scene name changes, then check
 * which scene followed, which panels showed and which achievements were reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// A cutscene scene: camera, cutscene game manager, level packs (for the medal count), the
/// cutscene component with its panels, text, transition plane and continue button.
public static class ProgressCutscene
{
	public static MonoBehaviour Build(Type type)
	{
		Camera cam = ProgressScene.MakeCamera();
		ProgressScene.LevelPacks();
		// The manager is activated here, before the cutscene object is filled and woken.
		ProgressScene.MakeGameManager(cam, true).gameObject.SetActive(true);

		GameObject root = new GameObject("Cutscene");
		root.SetActive(false);
		MonoBehaviour scene = (MonoBehaviour)root.AddComponent(type);
		// The name checks come before the general GameObject case, so continueButton and
		// transistionPlane are not built as panels.
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(Camera)) f.SetValue(scene, cam);
			else if (f.FieldType == typeof(TextMesh)) f.SetValue(scene, ProgressScene.Text(f.Name, null));
			else if (f.FieldType == typeof(MenuButton)) f.SetValue(scene, ProgressScene.Button<MenuButton>(f.Name, null, new Vector3(0f, -3f, -5f)));
			else if (f.Name == "continueButton")
			{
				ButtonDoLevelAction button = ProgressScene.Button<ButtonDoLevelAction>("Continue", null, new Vector3(0f, -3f, -5f));
				World.Set(button, "action", LoadLevelAction.LoadLevelInCinematicMode);
				f.SetValue(scene, button.gameObject);
			}
			else if (f.Name == "transistionPlane")
			{
				GameObject plane = ProgressScene.Part("Plane", null, null, typeof(MeshRenderer), typeof(BoxCollider));
				plane.transform.position = new Vector3(0f, 1f, -8f);
				plane.transform.localScale = new Vector3(40f, 30f, 0.1f);
				f.SetValue(scene, plane);
			}
			else if (f.FieldType == typeof(GameObject))
			{
				GameObject panel = ProgressScene.Part(f.Name, null, null, typeof(MeshRenderer));
				// Panels whose names end in 1 start at the origin, and the others are parked at
				// (500, 500, 0). The panel test counts a panel as shown when it is at the origin
				// and as panning anywhere between. Each panel gets a child named from it; for
				// example, section2 gives Section2_A.
				panel.transform.position = f.Name.EndsWith("1") ? Vector3.zero : new Vector3(500f, 500f, 0f);
				ProgressScene.Part(f.Name.Replace("section", "Section") + "_A", panel.transform, null, typeof(MeshRenderer));
				f.SetValue(scene, panel);
			}
		}
		root.SetActive(true);
		return scene;
	}

	public static GameObject Field(MonoBehaviour scene, string name)
	{
		// Reads a public field by name; for a missing field GetField returns null and this call
		// throws.
		return (GameObject)scene.GetType().GetField(name).GetValue(scene);
	}

	/// Registers the cutscene under its scene name and loads it, with the level index the level
	/// list gives the level before it, and that many medals saved.
	public static MonoBehaviour Load(Type type, string sceneName, int currentLevel, int medals)
	{
		MonoBehaviour scene = null;
		// scene is set inside the builder, so it is non-null only if the load ran within the one
		// frame below.
		Engine.RegisterScene(sceneName, () => scene = Build(type));
		StatsManager.SetCurrentLevel(currentLevel);
		// All the saved medals sit on Level001.
		PlayerPrefs.SetInt("Level001NumberOfMedals", medals);
		Application.LoadLevel(sceneName);
		Engine.RunFrames(1);
		return scene;
	}
}

public class ProgressMedalGateTests
{
	[Theory]
	[InlineData(typeof(Cutscene2), "Cutscene_2", 20, "Eden", 9, "NeedMoreMedals")]
	[InlineData(typeof(Cutscene2), "Cutscene_2", 20, "Eden", 10, "Level021")]
	[InlineData(typeof(Cutscene3), "Cutscene_3", 30, "Caves", 10, "Level031")]
	[InlineData(typeof(Cutscene4), "Cutscene_4", 40, "Mines", 10, "Level041")]
	[InlineData(typeof(Cutscene4b), "Cutscene_4b", 50, "Aqua", 10, "Level051")]
	[InlineData(typeof(Cutscene5), "Cutscene_5", 60, "Psycho", 10, "Level061")]
	[InlineData(typeof(Cutscene6), "Cutscene_6", 70, "Dark", 9, "NeedMoreMedals")]
	[InlineData(typeof(Cutscene6), "Cutscene_6", 70, "Dark", 10, "Level071")]
	public void LeavingACutsceneNeedsThatRegionsMedals(Type type, string sceneName, int current, string region, int medals, string expected)
	{
		World.Fresh();
		ProgressScene.Progress(500);
		// Progress sets every region threshold to 500, then only this cutscene's region is lowered
		// to 10. With 9 medals NeedMoreMedals loads, and with 10 the next level loads, so exactly
		// meeting the threshold passes.
		typeof(StatsManager).GetProperty("RequiredMedals" + region).SetValue(null, 10);
		MonoBehaviour scene = ProgressCutscene.Load(type, sceneName, current, medals);
		// Four seconds pass before the tap; the continue test shows the button ignores taps at 1.5
		// s.
		Engine.RunSeconds(4f);

		World.Tap(ProgressCutscene.Field(scene, "continueButton"));

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == expected, 200));
	}

	[Theory]
	[InlineData("Level080", "levels.txt", "Cutscene_Outro")]
	[InlineData("Level090", "elite_levels.txt", "MainMenu")]
	public void NextPastTheLastLevelPlaysTheOutroOrAfterEliteReturnsToTheMenu(string level, string levels, string expected)
	{
		// Level080 is taken as the last of levels.txt and Level090 as the last of
		// elite_levels.txt; Next then leads to the outro or to the main menu.
		ProgressWinButtonsTests.Win(level, levels);
		World.Tap(GameObject.Find("NextButton"));

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == expected, 400));
	}
}

public class ProgressCutsceneTests
{
	[Fact]
	public void IntroPlaysThenSecondIntroThenTheFirstLevel()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		MonoBehaviour intro = null;
		Engine.RegisterScene("Cutscene_Intro", () => intro = ProgressCutscene.Build(typeof(CutsceneIntro)));
		Engine.RegisterScene("Cutscene_Intro_2", () => ProgressCutscene.Build(typeof(CutsceneIntro_2)));
		Application.LoadLevel("Cutscene_Intro");
		Engine.RunFrames(1);
		// intro4 is the last panel; the test waits for it to pass an x between 30 and 40 before
		// expecting the second intro and then Level001.
		Transform last = ProgressCutscene.Field(intro, "intro4").transform;

		Assert.True(Engine.RunUntil(() => last.position.x > 30f && last.position.x < 40f, 2400));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Cutscene_Intro_2", 600));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Level001", 1200));
	}

	/// panels: how many section panels the cutscene brings to the screen; pans: whether one slides.
	[Theory]
	[InlineData(typeof(Cutscene2), "Cutscene_2", 20, "purpleCrystal", "Level021", 3, true)]
	[InlineData(typeof(Cutscene3), "Cutscene_3", 30, null, "Level031", 3, true)]
	[InlineData(typeof(Cutscene4), "Cutscene_4", 40, "orangeCrystal", "Level041", 4, true)]
	[InlineData(typeof(Cutscene4b), "Cutscene_4b", 50, "yellowCrystal", "Level051", 1, true)]
	[InlineData(typeof(Cutscene5), "Cutscene_5", 60, "greenCrystal", "Level061", 3, false)]
	[InlineData(typeof(Cutscene6), "Cutscene_6", 70, null, "Level071", 2, true)]
	[InlineData(typeof(CutsceneOutro), "Cutscene_Outro", 80, "blueCrystal", "MainMenu", 6, true)]
	public void CutscenePlaysItsPanelsReportsAndLoadsTheNextScene(Type type, string sceneName, int current, string achievement, string next, int panels, bool pans)
	{
		World.Fresh();
		ProgressScene.Progress(0);
		MonoBehaviour scene = ProgressCutscene.Load(type, sceneName, current, 0);
		Transform first = ProgressCutscene.Field(scene, "section1").transform;
		// Sections are gathered by field name, so every section panel Build created is watched.
		Transform[] sections = type.GetFields().Where(f => f.Name.StartsWith("section"))
			.Select(f => ((GameObject)f.GetValue(scene)).transform).ToArray();
		var shown = new HashSet<Transform>();
		bool moved = false, panned = false;

		// Until the next scene has loaded, each poll records whether section1 has left the origin,
		// every section seen at the origin, and whether any sat at neither the origin nor the
		// parking spot.
		Assert.True(Engine.RunUntil(() => {
			if (Application.loadedLevelName == next) return true;
			moved |= first.position != Vector3.zero;
			foreach (Transform s in sections)
				if (s.position == Vector3.zero) shown.Add(s);
				else panned |= s.position != new Vector3(500f, 500f, 0f);
			return false;
		}, 4200));
		Assert.True(moved);
		Assert.Equal(panels, shown.Count);
		Assert.Equal(pans, panned);
		// A null achievement means none is expected.
		Assert.Equal(achievement != null, Social.ReportedProgress.ContainsKey("com.quadelio.welsaria.grabbity." + achievement));
	}

	[Fact]
	public void ContinueSkipsTheRestOfTheCutscene()
	{
		World.Fresh();
		ProgressScene.Progress(0);
		MonoBehaviour scene = ProgressCutscene.Load(typeof(Cutscene4), "Cutscene_4", 40, 0);
		GameObject button = ProgressCutscene.Field(scene, "continueButton");
		Engine.RunSeconds(1.5f);  // the plane lets taps through; the button is still locked
		World.Tap(button);
		// The first tap, 1.5 s in, leaves the cutscene running.
		Engine.RunSeconds(2f);
		Assert.Equal("Cutscene_4", Application.loadedLevelName);

		// The second tap, at 3.5 s, loads Level041 at once and still reports the achievement.
		World.Tap(button);

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Level041", 120));
		Assert.True(Social.ReportedProgress.ContainsKey("com.quadelio.welsaria.grabbity.orangeCrystal"));
	}
}
