/*
 * Exercises achievement reporting: the AchievementManager's sign-in and optional reset, the
 * firstJump and unfriendly achievements earned in play, and the extras button that opens the
 * achievements view. The play tests call ServiceKit.FreshGameCenter to sign in and clear earlier
 * reports, then read results through ServiceKit.Reported.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServiceGameCenterTests
{
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AchievementManagerSignsInAndResetsOnlyWhenAsked(bool reset)
	{
		World.Fresh();
		GameCenterSingleton.Instance.Initialize();
		// This earlier report gives the reset something to clear; with reset off, it must survive.
		GameCenterSingleton.Instance.ReportAchievementProgress("game.firstJump", 110);
		// Signed out again (the stand-in's local player keeps its sign-in for the whole run).
		object player = typeof(Social).GetField("player", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Reflection writes the private signedIn field, so the later IsUserAuthenticated check
		// shows that AchievementManager signed in on its own.
		player.GetType().GetField("signedIn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, false);
		GameObject go = new GameObject("AchievementManager");
		go.SetActive(false);
		go.AddComponent<AchievementManager>().resetAchievmeents = reset;
		go.SetActive(true);
		Engine.RunFrames(3);
		Assert.True(GameCenterSingleton.Instance.IsUserAuthenticated());
		// With reset true no progress may remain; with reset false the earlier report is kept.
		Assert.Equal(reset, Social.ReportedProgress.Count == 0);
	}

	[Fact]
	public void AJumpReportsItsAchievement()
	{
		PlayLevel l = PlayLevel.Load();
		// The reset comes after the level load and before Spawn, so only reports made from
		// spawning onward are counted.
		ServiceKit.FreshGameCenter();
		l.Spawn();
		Engine.RunSeconds(1.5f);
		// A single touch begins for one frame and is then released; the jump it starts must report
		// firstJump.
		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Began));
		Engine.RunFrames(1);
		Input.SetTouches();
		Assert.Equal(110.0, ServiceKit.Reported("firstJump"));
	}

	[Fact]
	public void AnEnemyKilledByAHazardReportsItsAchievement()
	{
		Enemy enemy = null;
		Play2Kit.Load(() => {
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(6f, -3f, 0f), Play2Kit.HeroPrefab());
			// The patrol enemy starts at x -2 on the same floor as the crusher at x 0 and must end
			// up dead under it.
			enemy = Play2Kit.MakeEnemy(EnemyType.Patrol, new Vector3(-2f, 0.05f, 0f), 1f, 1);
			Play2Kit.Crusher(new Vector3(0f, 0.5f, 0f));
		});
		ServiceKit.FreshGameCenter();
		Assert.True(Engine.RunUntil(() => enemy.IsDead, 60 * 6));
		Assert.Equal(110.0, ServiceKit.Reported("unfriendly"));
	}

	[Fact]
	public void ExtrasAchievementsButtonShowsTheAchievementsUI()
	{
		World.Fresh();
		GameObject button = null;
		MenuKit.LoadMainMenu(kit => {
			GameObject extras = MenuKit.Section("ExtrasMenu", true);
			extras.AddComponent<ExtrasGUI>();
			// The button does nothing itself (MenuButtonType.Nothing) and sends ShowAchievements
			// upward to the section holding ExtrasGUI.
			button = MenuKit.Button("Achievements", extras.transform, new Vector3(300, -250, 0), typeof(MenuButton),
				"type", MenuButtonType.Nothing, "sendMessageUpwardsFunction", "ShowAchievements");
		});
		Engine.RunSeconds(2.1f);
		string log = ServiceKit.Stdout(() => World.Tap(button));
		Assert.Contains("Social: achievements UI shown", log);
		Assert.DoesNotContain("Exception", log);
	}
}
