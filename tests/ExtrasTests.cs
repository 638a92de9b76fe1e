/*
 * Tests the key-triggered screenshot, locale text files and the sample move, rotate and info
 * behaviours. Each test starts from World.Fresh, builds objects with World.Make or the ExtrasKit
 * helpers, and advances the engine by frames or seconds. It then inspects files on disk,
 * transforms, private fields read through World.Get, or the GUI labels and opened URLs the engine
 * records. The screenshot tests delete the output file first, so a file left by an earlier run
 * cannot satisfy them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// Small helpers for the extras tests: tappable boxes and menu buttons, textures, text assets.
static class ExtrasKit
{
	// A tappable quad: a renderer and a box collider of the given size.
	public static BoxCollider Box(GameObject go, float size)
	{
		go.AddComponent<MeshRenderer>();
		// Reuses a BoxCollider that GetComponent finds on the object, otherwise adds one. Depth is
		// fixed at 1, so only width and height follow size.
		BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		box.size = new Vector3(size, size, 1f);
		return box;
	}

	// A menu button that sends the message upwards when tapped.
	public static GameObject MenuButton(GameObject parent, string name, string message, Vector3 local, float size)
	{
		GameObject go = World.Child(parent, name);
		go.transform.localPosition = local;
		MenuButton b = go.AddComponent<MenuButton>();
		Box(go, size);
		World.Set(b, "type", MenuButtonType.Nothing, "sendMessageUpwardsFunction", message);
		return go;
	}

	public static Texture2D Texture(int width, int height, string name)
	{
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}

	public static TextAsset Text(string text) { return new TextAsset(text); }
}

public class ExtrasTests
{
	/// <summary>
	/// Resolved against the folder above Application.dataPath and made absolute, so every test
	/// deletes and rereads the same file.
	/// </summary>
	static string ScreenShotPath { get { return Path.GetFullPath(Path.Combine(Application.dataPath, "..", "SavedScreen.png")); } }

	[Fact]
	public void KeyKWritesTheScreenAsAPng()
	{
		World.Fresh();
		// Removing any earlier shot means the File.Exists and ReadAllBytes checks below depend
		// only on this run.
		File.Delete(ScreenShotPath);
		Camera cam = World.Make("Main Camera", "MainCamera", typeof(Camera), typeof(TakeScreenShot)).GetComponent<Camera>();
		Engine.RunFrames(2);
		// Two frames without K must write nothing.
		Assert.False(File.Exists(ScreenShotPath));

		Input.PressKey(KeyCode.K);
		Engine.RunFrames(1);
		Input.ReleaseKey(KeyCode.K);
		// The checks compare the first eight signature bytes and the IHDR chunk name at offset 12.
		// They then read width and height as big-endian 32-bit integers at offsets 16 and 20: 4800
		// by 3200, the same width as the camera's render texture.
		byte[] png = File.ReadAllBytes(ScreenShotPath);
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png[0..8]);
		Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(png, 12, 4));
		Assert.Equal(4800, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.Equal(3200, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
		Assert.Equal(4800, cam.targetTexture.width);
		// Kept so the next frame can show that the texture object itself is gone, not just
		// unhooked from the camera.
		RenderTexture rt = cam.targetTexture;

		// The camera is handed back to the screen a frame later, and the render texture released.
		Engine.RunFrames(1);
		Assert.Null(cam.targetTexture);
		// This passes only once the texture has been destroyed; Unity's overloaded == treats a
		// destroyed object as null even though rt still holds the reference.
		Assert.True(rt == null);
	}

	[Fact]
	public void HoldingKTakesOneShotAndOtherKeysNone()
	{
		World.Fresh();
		File.Delete(ScreenShotPath);
		World.Make("Main Camera", "MainCamera", typeof(Camera), typeof(TakeScreenShot));
		// Space is held through the first two frames to show that a key other than K triggers
		// nothing.
		Input.PressKey(KeyCode.Space);
		Engine.RunFrames(2);
		Assert.False(File.Exists(ScreenShotPath));

		Input.PressKey(KeyCode.K);
		Engine.RunFrames(1);
		DateTime first = File.GetLastWriteTimeUtc(ScreenShotPath);
		// K is still held; after three more frames the write time is unchanged, so holding the key
		// takes only one shot.
		Engine.RunFrames(3);
		Assert.Equal(first, File.GetLastWriteTimeUtc(ScreenShotPath));
	}

	/// <summary>
	/// Adds a LocaleManager with the files set before it wakes, then reads its private list, which
	/// holds one dictionary per file in file order.
	/// </summary>
	static List<Dictionary<string, string>> Locales(params TextAsset[] files)
	{
		LocaleManager locale = null;
		World.Build("Locale", null, go =>
		{
			locale = go.AddComponent<LocaleManager>();
			World.Set(locale, "localeFiles", new List<TextAsset>(files));
		});
		return World.Get<List<Dictionary<string, string>>>(locale, "localeDictionary");
	}

	[Fact]
	public void LocaleManagerLoadsTheKeyTextFile()
	{
		World.Fresh();
		List<Dictionary<string, string>> dicts = Locales(World.Data("locale_en.txt"));
		Assert.Single(dicts);
		// The shared data file yields six entries, and in each one the value is the same text as
		// the key.
		Assert.Equal(6, dicts[0].Count);
		Assert.Equal("Unlocked!", dicts[0]["Unlocked!"]);
		Assert.Equal("THE END", dicts[0]["THE END"]);
	}

	[Fact]
	public void LocaleFilesKeepTheirOwnDictionaryAndDropTextAfterASecondBar()
	{
		World.Fresh();
		// Lines are KEY|value. The third field on the BYE line is dropped, and the second file
		// gets its own dictionary, so BYE does not appear in it.
		List<Dictionary<string, string>> dicts = Locales(ExtrasKit.Text("GREET|Hello\nBYE|Bye|extra"),
			ExtrasKit.Text("GREET|Hallo"));
		Assert.Equal(2, dicts.Count);
		Assert.Equal("Hello", dicts[0]["GREET"]);
		Assert.Equal("Bye", dicts[0]["BYE"]);
		Assert.Equal("Hallo", dicts[1]["GREET"]);
		Assert.False(dicts[1].ContainsKey("BYE"));
	}

	[Fact]
	public void LocaleSkipsLinesWithoutABarAndKeepsTheLaterOfARepeatedKey()
	{
		World.Fresh();
		// The empty line and TITLE have no bar and are skipped. GREET appears twice, and the
		// second value replaces the first, leaving one entry.
		List<Dictionary<string, string>> dicts = Locales(ExtrasKit.Text("GREET|Hello\n\nTITLE\nGREET|Hi"), ExtrasKit.Text("BYE|Bye"));
		Assert.Single(dicts[0]);
		Assert.Equal("Hi", dicts[0]["GREET"]);
		Assert.Equal("Bye", dicts[1]["BYE"]);
	}

	[Fact]
	public void MoveSamplePingPongsTwoUnitsAlongX()
	{
		World.Fresh();
		GameObject go = World.Make("Mover", null, typeof(MoveSample));
		go.transform.position = new Vector3(1, 5, 0);
		// After 0.1 s the mover is still at its starting x of 1.
		Engine.RunSeconds(0.1f);
		Assert.Equal(1f, go.transform.position.x, 3);
		// Eased in and out: halfway in time is halfway in distance.
		Engine.RunSeconds(0.5f);
		Assert.Equal(2f, go.transform.position.x, 1);
		Engine.RunSeconds(0.5f);
		Assert.Equal(3f, go.transform.position.x, 2);
		// The checks at 1.1, 2.1 and 3.1 s trace one leg per second between x 1 and 3, and y must
		// stay at 5 throughout.
		Engine.RunSeconds(1f);
		Assert.Equal(1f, go.transform.position.x, 2);
		Engine.RunSeconds(1f);
		Assert.Equal(3f, go.transform.position.x, 2);
		Assert.Equal(5f, go.transform.position.y, 3);
	}

	[Fact]
	public void RotateSampleTurnsAQuarterOnXAndBack()
	{
		World.Fresh();
		GameObject go = World.Make("Rotator", null, typeof(RotateSample));
		Engine.RunSeconds(0.4f);
		// The tolerance is half a degree. At 0.4, 1.4 and 2.4 s the rotation is expected to be
		// identity, then 90 degrees about X, then identity again.
		Assert.True(Quaternion.Angle(Quaternion.identity, go.transform.rotation) < 0.5f);
		Engine.RunSeconds(1f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 0), go.transform.rotation) < 0.5f);
		Engine.RunSeconds(1f);
		Assert.True(Quaternion.Angle(Quaternion.identity, go.transform.rotation) < 0.5f);
	}

	[Fact]
	public void SampleInfoDrawsItsLabelsEachFrameAndItsLinkOpensTheSite()
	{
		World.Fresh();
		World.Make("Info", null, typeof(SampleInfo));
		// Clears labels recorded by earlier tests, so the count covers only these two frames.
		GUILayout.Labels.Clear();
		Engine.RunFrames(2);
		// Four labels over two frames, two per frame; the first two are checked by their opening
		// text.
		Assert.Equal(4, GUILayout.Labels.Count);
		Assert.StartsWith("iTween can spin, shake, punch, move", GUILayout.Labels[0]);
		Assert.StartsWith("iTween works with C#", GUILayout.Labels[1]);
		Assert.Null(Application.LastOpenedURL);

		// The link is pressed by its caption, which is the URL itself, and a frame is run before
		// the opened URL is checked.
		GUILayout.Press("http://itween.pixelplacement.com");
		Engine.RunFrames(1);
		Assert.Equal("http://itween.pixelplacement.com", Application.LastOpenedURL);
	}
}
