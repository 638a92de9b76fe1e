// The start: does the engine host's part for the first scene (the splash screen) and prints what happened.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using UnityEngine;

string dataDir = FindData();
string serverSetting = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
Uri serverUrl = new Uri(string.IsNullOrEmpty(serverSetting) ? "http://127.0.0.1:8080" : serverSetting);
GameServer server = new GameServer();
// The server is started before the scene is registered and loaded, so the WWW requests sent while
// the splash screen runs find a listener.
server.Start(serverUrl.Port);

// The first scene as the game's scene file holds it; art and clips are placeholders.
Engine.RegisterScene("SplashScreen", () =>
{
	GameObject cam = new GameObject("Main Camera");
	cam.tag = "MainCamera";
	cam.AddComponent<Camera>();
	GameObject loading = new GameObject("Text Loading");
	loading.AddComponent<TextMesh>().text = "Loading...";
	loading.AddComponent<MeshRenderer>().enabled = false;

	SplashScreen splash = new GameObject("SplashScreen").AddComponent<SplashScreen>();
	splash.theCamera = cam.GetComponent<Camera>();
	splash.textLoading = loading;
	splash.LogoIntroLoading = new GameObject("Logo Intro");
	splash.LogosCorpLoading = new GameObject("Logos Corp");
	splash.LogoIntroLoading.AddComponent<MeshRenderer>();
	splash.LogosCorpLoading.AddComponent<MeshRenderer>();

	new GameObject("AudioManager").AddComponent<AudioManager>();
	MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
	music.Audio1 = new GameObject("Music 1").AddComponent<AudioSource>();
	music.Audio2 = new GameObject("Music 2").AddComponent<AudioSource>();
	music.Audio1.transform.parent = music.Audio2.transform.parent = music.transform;
	// Every public AudioClip field of MusicManager gets a 60-second clip named after the field, so
	// no clip field is left null.
	foreach (FieldInfo f in typeof(MusicManager).GetFields())
		if (f.FieldType == typeof(AudioClip)) f.SetValue(music, new AudioClip(f.Name, 60f));

	new GameObject("FlurryStartSession").AddComponent<FlurryStartSession>().flurryAPIKey = "EXAMPLE-FLURRY-KEY";
	InitOnlineService online = new GameObject("InitOnlineService").AddComponent<InitOnlineService>();
	// levelList is a private instance field, so it is set through reflection. FindData has already
	// checked that the file it reads exists.
	typeof(InitOnlineService).GetField("levelList", BindingFlags.NonPublic | BindingFlags.Instance)
		.SetValue(online, new TextAsset(File.ReadAllText(Path.Combine(dataDir, "old_to_new_levels.txt"))));
	new GameObject("AchievementManager").AddComponent<AchievementManager>();
	new GameObject("AdsChartboostManager").AddComponent<AdsChartboostManager>();
});

Console.WriteLine("== Loading the first scene (data in " + Application.persistentDataPath + ")");
Application.LoadLevel("SplashScreen");
// The condition needs a non-empty loaded level name. Without that check, an empty main menu name
// from StatsManager would match before any level had loaded. 1200 is the frame limit passed to
// RunUntil.
bool reached = Engine.RunUntil(() =>
{
	Thread.Sleep(2); // lets the WWW requests to the server stand-in complete in real time
	return Application.loadedLevelName != "" && Application.loadedLevelName == StatsManager.GetMainMenuLevelName();
}, 1200);

Console.WriteLine();
Console.WriteLine("== What happened after " + Time.frameCount + " frames (" + Time.time.ToString("0.00") + " s of game time)");
Console.WriteLine(reached ? "Main menu load: '" + Application.loadedLevelName + "' loaded" : "Main menu not reached");
Console.WriteLine("Game Center: local player " + (GameCenterSingleton.Instance.IsUserAuthenticated() ? "signed in" : "not signed in"));
Console.WriteLine("Online service: UserId = " + OnlineService.Instance.UserId);
// Requests is a copy taken under the server's lock, so the listener thread can keep adding
// requests while this loop runs.
foreach (GameServerRequest r in server.Requests)
{
	Console.Write("Server got " + r.Method + " " + r.Path + ":");
	foreach (var field in r.Fields) Console.Write(" " + field.Key + "=" + field.Value);
	Console.WriteLine();
}
string prefsFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
Console.WriteLine("PlayerPrefs in " + prefsFile + ":");
if (File.Exists(prefsFile))
	foreach (string line in File.ReadAllLines(prefsFile)) Console.WriteLine("  " + line.Replace('\t', ' '));
server.Stop();
// The process exits with 0 when the main menu was reached and 1 otherwise.
return reached ? 0 : 1;

// data/ lies next to example/: walk up from the program's folder, then from the current one.
static string FindData()
{
	// The program's folder is tried first and then the working directory. Each walk climbs through
	// every parent until GetDirectoryName gives null above the root. For example, from
	// example/bin/Debug it checks that folder, then example/bin, then example, then the folder
	// that holds both example and data.
	foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
		for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
			if (File.Exists(Path.Combine(dir, "data", "old_to_new_levels.txt"))) return Path.Combine(dir, "data");
	// This is thrown only when neither walk finds data/old_to_new_levels.txt.
	throw new DirectoryNotFoundException("data/ not found above " + AppContext.BaseDirectory);
}
