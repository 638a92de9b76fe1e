/*
 * Tests a hero's death and the two-area checkpoint flow. A death is recorded in PlayerPrefs stats
 * and a design event, hides the hero, and is reported over HTTP to a local GameServer. After the
 * death delay the door resets the level and spawns a fresh hero. A checkpoint exit door moves the
 * hero and camera to the second area's entrance, and a later death respawns the hero there with
 * the coins it already had. Further tests check that the head button toggles the pumpkin head,
 * which PlayerPrefs carries into the next level, and toggles only the stored choice when there is
 * no hero.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class PlayAreaDeathTests
{
	[Fact]
	public void DeathRecordsStatsReportsHidesTheHeroAndTheDoorResetsTheLevel()
	{
		var server = new GameServerStandIn.GameServer();
		// Binding a listener to port 0 lets the OS pick a free port. The listener is stopped so
		// the server can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server.Start(port);
		string oldUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		// The game reads its server address from this variable. The old value is restored in the
		// finally block.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
		try
		{
			PickableItem kept = null, gone = null;
			Enemy enemy = null;
			Play2Kit.Load(() =>
			{
				Play2Kit.Floor(-3f, 3f, 0f);
				Play2Kit.Floor(4f, 9f, -4f);
				Play2Kit.Door(new Vector3(0f, 4f, 0f), Play2Kit.HeroPrefab());
				// After the reset, the coin made with false is destroyed, and the other coin's
				// model is shown again.
				kept = PlayAreaItemsTests.Item(ItemType.Coin, new Vector3(0f, 2.2f, 0f));
				gone = PlayAreaItemsTests.Item(ItemType.Coin, new Vector3(0f, 1.2f, 0f), false);
				// The crusher sits on the floor under the door, so the hero falls straight into
				// it. Its Smasher tag sets the death cause seen in the stats, the event name and
				// die_reason.
				Play2Kit.Crusher(new Vector3(0f, 0.3f, 0f));
				// The patrol enemy stands on the lower floor, whose top is at y = -4. It walks
				// right during the death, and the reset brings it back near x = 5.
				enemy = Play2Kit.MakeEnemy(EnemyType.Patrol, new Vector3(5f, -3.95f, 0f));
			});
			Engine.RunSeconds(Play2Kit.DoorTime);
			Player hero = Play2Kit.Hero();
			Assert.True(Engine.RunUntil(() => hero.IsDead, 120));
			Engine.RunSeconds(0.5f);

			Assert.Equal(1, PlayerPrefs.GetInt("Deaths", 0));
			Assert.Equal(1, PlayerPrefs.GetInt("SmasherDeaths", 0));
			Assert.Equal(1, StatsManager.GetDeathsLevel(Play2Kit.Level));
			// Only the short time between control and death is counted, so the total stays between
			// 0.3 and 2 s.
			Assert.InRange(PlayerPrefs.GetFloat("TotalTimePlayed", 0f), 0.3f, 2f);
			Assert.True(PlayerPrefs.GetFloat("TotalTimeOnAir", 0f) > 0f);
			Assert.Contains(GA.API.Design.Events, e => e.Name == "Kill:Level001Death:Smasher");
			Assert.All(hero.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
			// The death sent the request on its own thread: wait for it in real time, so no game time passes.
			Assert.True(System.Threading.SpinWait.SpinUntil(() => server.Requests.Count > 0, 10000));
			var sent = server.Requests[0];
			Assert.Equal("/SetLevelResultDeath", sent.Path);
			Assert.Equal("Smasher", sent.Fields["die_reason"]);
			Assert.True(enemy.transform.position.x > 5.5f);

			// deathTime (3 s) after the death the hero goes, the door resets the level and opens.
			Assert.True(Engine.RunUntil(() => hero == null, 60 * 3));
			Assert.True(kept.transform.Find("Model").renderer.enabled);
			Assert.True(gone == null);
			Assert.InRange(enemy.transform.position.x, 4.9f, 5.2f);
			Assert.True(Engine.RunUntil(() => Play2Kit.Hero() != null, 70));
			// The new hero appears at 3.85, which is 0.15 below the door at y = 4.
			Assert.Equal(3.85f, Play2Kit.Hero().transform.position.y, 2);
			// The reset does not count a second death.
			Assert.Equal(1, PlayerPrefs.GetInt("Deaths", 0));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldUrl);
			server.Stop();
		}
	}

	/// <summary>
	/// Built inactive and rotated like an entrance door, with a Finish trigger child at the same
	/// position. NextEntrance and CameraPosition are set before the door starts.
	/// </summary>
	static DoorExit Exit(Vector3 pos, DoorEntrance next, Vector3 cameraTo)
	{
		GameObject d = new GameObject("DoorExit");
		d.SetActive(false);
		d.transform.position = pos;
		d.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		World.Make("DoorModel", null, typeof(Animation), typeof(SkinnedMeshRenderer)).transform.parent = d.transform;
		GameObject finish = Play2Kit.Box("Finish", "Finish", pos, Vector3.one, true);
		finish.transform.parent = d.transform;
		finish.transform.localRotation = Quaternion.identity;
		DoorExit exit = d.AddComponent<DoorExit>();
		exit.NextEntrance = next;
		exit.CameraPosition = cameraTo;
		d.SetActive(true);
		return exit;
	}

	/// Two areas: the hero lands in the checkpoint door of the first; the second area's entrance is
	/// at x = 10 (with a crusher under it when asked).
	static void Areas(bool crusherInSecondArea)
	{
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Floor(7f, 13f, 0f);
			GameObject hero = Play2Kit.HeroPrefab();
			Play2Kit.Door(new Vector3(0f, 3.5f, 0f), hero);
			// The second entrance is not primary and places the hero in Area2.
			DoorEntrance second = Play2Kit.Door(new Vector3(10f, 3.5f, 0f), hero, false, PlayerArea.Area2);
			// The exit lies on the hero's fall path below the first door, with the coin at y = 2
			// between them.
			Exit(new Vector3(0f, 0.5f, 0f), second, new Vector3(10f, 1.55f, -10f));
			PlayAreaItemsTests.Item(ItemType.Coin, new Vector3(0f, 2f, 0f));
			if (crusherInSecondArea) Play2Kit.Crusher(new Vector3(10f, 0.3f, 0f));
			GameObject scroll = new GameObject("Parallax");
			scroll.SetActive(false);
			// The component type is looked up by name in the Game assembly and given an empty
			// planes array.
			Component parallax = scroll.AddComponent(Type.GetType("ParallaxScrollRotation, Game"));
			World.Set(parallax, "planes", new GameObject[0]);
			scroll.SetActive(true);
		});
	}

	[Fact]
	public void CheckpointDoorTakesHeroAndCameraToTheNextArea()
	{
		Areas(false);
		Engine.RunSeconds(Play2Kit.DoorTime);
		Player hero = Play2Kit.Hero();
		// The hero loses control on reaching the exit while still in the Playroom area.
		Assert.True(Engine.RunUntil(() => !hero.CanBeControlled, 120));
		Assert.Equal(PlayerArea.Playroom, Player.CurrentArea);

		Assert.True(Engine.RunUntil(() => Player.CurrentArea == PlayerArea.Area2, 60 * 6));
		// The hero arrives at 3.35, which is 0.15 below the second door at y = 3.5, and the camera
		// moves to the exit's CameraPosition.
		Assert.True(Vector3.Distance(new Vector3(10f, 3.35f, 0f), hero.transform.position) < 0.01f);
		Assert.True(Vector3.Distance(new Vector3(10f, 1.55f, -10f), Camera.main.transform.position) < 0.01f);
		Assert.True(Engine.RunUntil(() => hero.CanBeControlled, 90));
		Assert.False(hero.rigidbody.isKinematic);
		Assert.Equal(1, StatsManager.GetCoinsAmountLevel());
	}

	[Fact]
	public void DeathAfterACheckpointRespawnsThereKeepingTheCoins()
	{
		Areas(true);
		Engine.RunSeconds(Play2Kit.DoorTime);
		Player hero = Play2Kit.Hero();
		Assert.True(Engine.RunUntil(() => hero.IsDead, 60 * 8));
		// The coin taken before the checkpoint is remembered at the death.
		Assert.Equal(1, Player.LastCoinsGathered);
		// A new Player object, not the dead one, appears at the checkpoint entrance at x = 10.
		Assert.True(Engine.RunUntil(() => Play2Kit.Hero() != null && Play2Kit.Hero() != hero, 60 * 5));
		Assert.Equal(10f, Play2Kit.Hero().transform.position.x, 2);

		// A second entrance carries the coins gathered before the checkpoint.
		Engine.RunSeconds(Play2Kit.DoorTime);
		Assert.Equal(1, StatsManager.GetCoinsAmountLevel());
	}

	/// The head button: HeadSwitcher with a send-message button in front of the camera centre, so
	/// World.Tap(Camera.main.gameObject) (the screen centre) presses it.
	static GameObject HeadButton()
	{
		// Placed at z = -5, at the camera's x and y.
		GameObject b = Play2Kit.Box("HeadButton", null, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, -5f), Vector3.one);
		b.AddComponent<HeadSwitcher>();
		ButtonSendMessage send = b.AddComponent<ButtonSendMessage>();
		World.Set(send, "message", "SwitchHead");
		return b;
	}

	[Fact]
	public void HeadButtonTogglesThePumpkinAndTheNextLevelsHeroWearsIt()
	{
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(0f, 2f, 0f), Play2Kit.HeroPrefab());
			HeadButton();
		});
		Engine.RunSeconds(1.2f);
		Transform head = Play2Kit.Hero().transform.Find("HeadRef");
		// The hero starts with the pumpkin as HeadRef's single child. The tap removes it and
		// stores "Nothing".
		Assert.Equal(1, head.childCount);
		World.Tap(Camera.main.gameObject);
		Assert.Equal(0, head.childCount);
		Assert.Equal("Nothing", PlayerPrefs.GetString("CurrentHeadType", ""));

		Engine.RegisterScene("Level002", () =>
		{
			Play2Kit.Common();
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(0f, 2f, 0f), Play2Kit.HeroPrefab());
			HeadButton();
		});
		// The new level's hero reads the stored "Nothing", so it starts without a head until the
		// tap brings the pumpkin back.
		Application.LoadLevel("Level002");
		Engine.RunSeconds(1.2f);
		head = Play2Kit.Hero().transform.Find("HeadRef");
		Assert.Equal(0, head.childCount);
		World.Tap(Camera.main.gameObject);
		Assert.Equal(1, head.childCount);
		Assert.Equal("Pumpkin", PlayerPrefs.GetString("CurrentHeadType", ""));
	}

	[Fact]
	public void HeadButtonWithoutAHeroOnlyTogglesTheStoredHead()
	{
		Play2Kit.Load(() => HeadButton());
		// The fading transition plane takes taps for the level's first second.
		Engine.RunSeconds(1.2f);
		World.Tap(Camera.main.gameObject);
		Assert.Equal("Pumpkin", PlayerPrefs.GetString("CurrentHeadType", ""));
		World.Tap(Camera.main.gameObject);
		Assert.Equal("Nothing", PlayerPrefs.GetString("CurrentHeadType", ""));
	}
}
