using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class StartupServicesTests
{
	[Fact]
	public void InitOnlineServiceVerifiesThePlayerAndMigratesOldLevelKeys()
	{
		World.Fresh();
		// A player of the old version: old Level000 played with the coins medal, 2 medals, 4 deaths.
		StatsManager.SetLevelLocked("Level000", false);
		StatsManager.SetHasMedalCoins("Level000", true);
		StatsManager.SetNumberOfMedalsLevel("Level000", 2);
		StatsManager.SetDeathsLevel("Level000", 4);
		// A 9.7-inch tablet screen.
		int width = Screen.width, height = Screen.height;
		float dpi = Screen.dpi;
		// This gives a diagonal of √(2048² + 1536²) = 2560 px, and 2560 / 264 ≈ 9.7 inches, so
		// device_type 2 is expected.
		Screen.width = 2048; Screen.height = 1536; Screen.dpi = 264f;

		// Binding to port 0 picks a free port. The listener is stopped so the server can take that
		// port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer server = new GameServer();
		server.Start(port);
		string oldUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		// The service reads its server address from this variable, so it must be set before
		// InitOnlineService starts.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		try {
			InitOnlineService init = World.Make("InitOnlineService").AddComponent<InitOnlineService>();
			typeof(InitOnlineService).GetField("levelList", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(init, World.Data("old_to_new_levels.txt"));

			Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(5); return server.Requests.Count > 0; }, 2000));

			GameServerRequest verify = server.Requests.Single();
			Assert.Equal("/VerifyPlayer", verify.Path);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, verify.Fields["iphoneId"]);
			Assert.Equal("2", verify.Fields["device_os"]);
			Assert.Equal("2", verify.Fields["device_type"]);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, OnlineService.Instance.UserId);
			Assert.Equal(2, StatsManager.GetDeviceOS());
			Assert.Equal(2, StatsManager.GetDeviceType());

			// Old Level000's keys moved to the new Level001.
			Assert.False(PlayerPrefs.HasKey("Level000Locked") || PlayerPrefs.HasKey("Level000NumberOfMedals"));
			Assert.False(StatsManager.IsLevelLocked("Level001"));
			Assert.True(StatsManager.GetHasMedalCoinsLevel("Level001"));
			Assert.False(StatsManager.GetHasMedalTimeLevel("Level001"));
			Assert.Equal(2, StatsManager.GetNumberOfMedalsLevel("Level001"));
			Assert.Equal(4, StatsManager.GetDeathsLevel("Level001"));
			Assert.Equal(1, StatsManager.GetWasUpdatedFromOldVersion());

			// On a phone screen the device type is 1.
			Screen.width = width; Screen.height = height; Screen.dpi = dpi;
			// A second instance is made on the phone screen. It must send a second VerifyPlayer
			// with device_type 1.
			World.Make("InitOnlineService").AddComponent<InitOnlineService>();
			Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(5); return server.Requests.Count > 1; }, 2000));
			Assert.Equal("1", server.Requests[1].Fields["device_type"]);
			Assert.Equal("2", server.Requests[1].Fields["device_os"]);
			Assert.Equal(1, StatsManager.GetDeviceType());
		} finally {
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldUrl);
			server.Stop();
			// The screen is restored here as well, in case an assert above failed first.
			Screen.width = width; Screen.height = height; Screen.dpi = dpi;
		}
	}
}
