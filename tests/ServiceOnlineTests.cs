/*
 * Tests the online-service calls made at start-up, on death and on a win against a local
 * GameServer, along with the ad requests that go with them and the one-time move of old level
 * keys. Each server test runs inside WithServerUrl, which points GAME_SERVER_URL at a free port
 * and restores the setting and stops the server afterwards. Requests arrive on the server's side,
 * so Received polls its Requests list while driving engine frames. Interstitial ad requests are
 * counted in the captured output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class ServiceOnlineTests
{
	/// Runs the test with the game-server setting pointing at the given port; afterwards the setting
	/// is restored and the server (if any) stopped.
	static void WithServerUrl(int port, Action run, GameServer server = null)
	{
		// The old value, even when unset, is put back in finally, so a failing test does not leave
		// later tests pointing at this port; setting null removes the variable again.
		string old = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
		try { run(); } finally {
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", old);
			if (server != null) server.Stop();
		}
	}

	static bool Received(GameServer server, int count)
	{
		// Each poll sleeps 5 ms so the server's thread can record requests; the result is false if
		// fewer than count have arrived within RunUntil's limit of 2000.
		return Engine.RunUntil(() => { System.Threading.Thread.Sleep(5); return server.Requests.Count >= count; }, 2000);
	}

	static int Interstitials(string log)
	{
		// Counts by splitting: a log containing "interstitial" twice splits into three pieces,
		// giving 2.
		return log.Split("interstitial").Length - 1;
	}

	static InitOnlineService StartService()
	{
		GameObject go = new GameObject("InitOnlineService");
		go.SetActive(false);
		InitOnlineService init = go.AddComponent<InitOnlineService>();
		// levelList is set while the object is inactive, so the service has the migration table
		// from the moment it starts.
		World.Set(init, "levelList", World.Data("old_to_new_levels.txt"));
		go.SetActive(true);
		return init;
	}

	/// A level with the start-up service, the ads manager, a hero who cannot be steered yet, and a
	/// smasher above him that is switched on by the test.
	static GameObject DeathLevel()
	{
		World.OrthoCamera(new Vector3(0, 0, -10), 5);
		World.Make("AudioManager", null, typeof(AudioManager));
		World.Make("Ads", null, typeof(AdsChartboostManager));
		StartService();
		PlayerPrefs.SetString("CurrentHeadType", "Nothing");
		GameObject hero = new GameObject("Hero");
		hero.SetActive(false);
		hero.tag = "Player";
		// The hero has no gravity, so it stays in place until the smasher is switched on; the
		// smasher is an inactive trigger, which lets the test choose the moment of death.
		hero.AddComponent<Rigidbody>().useGravity = false;
		CapsuleCollider body = hero.AddComponent<CapsuleCollider>();
		body.height = 1f;
		body.radius = 0.3f;
		GameObject bubble = World.Make("SpeechBubble", null, typeof(MeshRenderer));
		bubble.transform.parent = hero.transform;
		// The Player gets its speechBubble before the hero is activated.
		World.Set(hero.AddComponent<Player>(), "speechBubble", bubble);
		hero.SetActive(true);
		GameObject smasher = World.Make("Smasher", "Smasher", typeof(BoxCollider));
		smasher.collider.isTrigger = true;
		smasher.SetActive(false);
		return smasher;
	}

	[Fact]
	public void DeathAsksForAnAdUntilTheGameWithoutAdsIsOwnedAndSendsTheDeathResult()
	{
		World.Fresh();
		GA.API.Design.Events.Clear();
		// Level 4 and session 3 come back in the death request as level_id and currentSession.
		StatsManager.SetCurrentLevel(4);
		StatsManager.SetCurrentSessionNumber(3);
		GameServer server = new GameServer();
		server.Start(World.FreePort());
		WithServerUrl(server.Port, () => {
			GameObject smasher = null;
			Engine.RegisterScene("Level005", () => smasher = DeathLevel());
			Application.LoadLevel("Level005");
			Engine.RunFrames(1);
			Assert.True(Received(server, 1));
			Dictionary<string, string> verify = server.Requests[0].Fields;
			Assert.Equal("/VerifyPlayer", server.Requests[0].Path);
			Assert.Equal("1", verify["device_type"]);  // the phone's screen is under 7 inches
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, verify["iphoneId"]);
			Assert.Equal("2", verify["device_os"]);
			Assert.Equal(2, StatsManager.GetDeviceOS());
			Assert.Equal(1, StatsManager.GetDeviceType());

			// Switching the smasher on must kill the hero within two frames, ask for exactly one
			// interstitial and send a second request, the death result.
			string log = ServiceKit.Stdout(() => { smasher.SetActive(true); Engine.RunFrames(2); });
			Assert.True(((Player)UnityEngine.Object.FindObjectOfType(typeof(Player))).IsDead);
			Assert.Equal(1, Interstitials(log));
			Assert.True(Received(server, 2));
			GameServerRequest death = server.Requests[1];
			Assert.Equal("/SetLevelResultDeath", death.Path);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, death.Fields["user_id"]);
			Assert.Equal("4", death.Fields["level_id"]);
			Assert.Equal("3", death.Fields["currentSession"]);
			Assert.Equal("Smasher", death.Fields["die_reason"]);
			// Only two requests in all: VerifyPlayer and the death result.
			Assert.Equal(2, server.Requests.Count);
			Assert.Equal(1, StatsManager.GetDeathsLevel("Level005"));
			Assert.Contains(GA.API.Design.Events, e => e.Name == "Kill:Level005Death:Smasher");

			// The store's own callback reports the game without ads as owned: the next death asks for no ad.
			StoreScene.Load().Store.PurchasesRestoredCompleted("store.GameWithoutAds");
			// Reloading reruns the registered builder, which assigns a new smasher to the same
			// variable.
			Application.LoadLevel("Level005");
			Engine.RunFrames(1);
			log = ServiceKit.Stdout(() => { smasher.SetActive(true); Engine.RunFrames(2); });
			Assert.True(((Player)UnityEngine.Object.FindObjectOfType(typeof(Player))).IsDead);
			Assert.Equal(0, Interstitials(log));
		}, server);
	}

	[Fact]
	public void WinAsksForAnAdAndSendsTheLevelResult()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		// The user_id of the win request must be this id.
		OnlineService.Instance.UserId = "player-7";
		StatsManager.SetDeathsLevel("Level020", 2);
		GameServer server = new GameServer();
		server.Start(World.FreePort());
		// Stdout wraps WithServerUrl, so the run and the second after the win are all captured,
		// and the server has stopped before the log is read.
		string log = ServiceKit.Stdout(() => WithServerUrl(server.Port, () => {
			Engine.RegisterScene("Level020", () => {
				ProgressScene.Level(60);
				World.Make("Ads", null, typeof(AdsChartboostManager));
			});
			Application.LoadLevel("Level020");
			// Waits until ProgressScene.IsWon is true; then exactly one level result must reach
			// the server.
			Assert.True(Engine.RunUntil(ProgressScene.IsWon, 900));
			Assert.True(Received(server, 1));
			Engine.RunSeconds(1f);
		}, server));
		Assert.Equal(1, Interstitials(log));
		// Level020 is reported as level number 19 here and as level_id 19 on the server, and
		// deaths carries the 2 stored before the load.
		Assert.Contains("[flurry] LogEventWithParameters: LevelFinished timed=0 levelName=Level020 levelNumber=19 deaths=2", log);
		Dictionary<string, string> r = server.Requests.Single().Fields;
		Assert.Equal("/SetLevelResult", server.Requests[0].Path);
		Assert.Equal("player-7", r["user_id"]);
		Assert.Equal("19", r["level_id"]);
		Assert.Equal("Level020", r["levelName"]);
		Assert.Equal("2", r["deaths"]);
		Assert.Equal("0", r["grabbedCoins"]);
		// Time is only checked to lie within a range, because run length varies; best_time equals
		// the 60 given to ProgressScene.Level.
		Assert.InRange(int.Parse(r["time"]), 1, 60);
		Assert.Equal("60", r["best_time"]);
		Assert.Equal("2", r["totalMedals"]);
		Assert.Equal("0", r["bigCoinValue"]);
		Assert.Equal("2", r["numberOfMedalsLevel"]);
		Assert.Equal("0", r["hasMedalCoinsLevel"]);
		Assert.Equal("1", r["hasMedalTimeLevel"]);
	}

	/// <summary>
	/// With no server on the port, the callback must still come back, with false and error code -1;
	/// a running server gives true and 0.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheCallbackSaysWhetherTheServerAnswered(bool listening)
	{
		World.Fresh();
		GameServer server = new GameServer();
		int port = World.FreePort();
		if (listening) server.Start(port);
		WithServerUrl(port, () => {
			OnlineService.Instance.Initialize();
			bool? answer = null;
			int code = 0;
			OnlineService.Instance.SetLevelResultDeath("player-7", 4, 1, "Spike", (ok, error) => { answer = ok; code = error; });
			Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(5); return answer.HasValue; }, 2000));
			Assert.Equal(listening, answer.Value);
			Assert.Equal(listening ? 0 : -1, code);
		}, server);
	}

	[Fact]
	public void OldLevelKeysMigrateOnlyOnce()
	{
		World.Fresh();
		// Level000's lock, medal and coin keys are set before start-up; afterwards they must
		// appear on Level001.
		StatsManager.SetLevelLocked("Level000", false);
		StatsManager.SetNumberOfMedalsLevel("Level000", 2);
		StatsManager.SetHasMedalCoins("Level000", true);
		// No server is started on this port, so the migration runs with the server unreachable.
		WithServerUrl(World.FreePort(), () => {
			Engine.RegisterScene("Splash", () => StartService());
			Application.LoadLevel("Splash");
			Engine.RunFrames(2);
			Assert.Equal(2, StatsManager.GetNumberOfMedalsLevel("Level001"));
			Assert.True(StatsManager.GetHasMedalCoinsLevel("Level001") && !StatsManager.IsLevelLocked("Level001"));

			// Played on: the next start keeps the new keys as they are.
			StatsManager.SetNumberOfMedalsLevel("Level001", 3);
			// A second start-up must keep Level001 at 3 rather than copying Level000's 2 again,
			// and Level002 stays locked.
			Application.LoadLevel("Splash");
			Engine.RunFrames(2);
			Assert.Equal(3, StatsManager.GetNumberOfMedalsLevel("Level001"));
			Assert.True(StatsManager.IsLevelLocked("Level002"));
		});
	}
}
