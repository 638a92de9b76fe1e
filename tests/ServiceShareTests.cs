/*
 * Tests the share button. The first tap initialises FB; the next logs in and posts a screenshot
 * and a score text into FB.PostsFolder. A failed post shows the error panel. Scene resets FB's
 * static state and the posts folder, sets the score values the text is built from, and wires three
 * hidden panels into ButtonShareFacebook.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ServiceShareTests
{
	GameObject button, confirm, loading, error;

	void Scene(bool signedIn)
	{
		World.Fresh();
		// IsInitialized and IsLoggedIn are static and would carry over from an earlier test, so
		// reflection sets both to false.
		typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
		typeof(FB).GetProperty("IsLoggedIn").SetValue(null, false);
		if (signedIn) { FB.Init(null); FB.Login("publish_actions"); }
		// Both a folder and a plain file at PostsFolder are removed, because the error test puts a
		// file there.
		if (Directory.Exists(FB.PostsFolder)) Directory.Delete(FB.PostsFolder, true);
		if (File.Exists(FB.PostsFolder)) File.Delete(FB.PostsFolder);
		FacebookManager.CurrentScore = 7;
		FacebookManager.CurrentTotalTime = 42;
		FacebookManager.CurrentLevel = 19;

		World.OrthoCamera(new Vector3(0, 0, -10), 5);
		confirm = Panel("ShareDone");
		loading = Panel("ShareLoading");
		error = Panel("ShareError");
		button = new GameObject("ShareButton");
		button.SetActive(false);
		button.AddComponent<MeshRenderer>();
		button.AddComponent<BoxCollider>();
		World.Set(button.AddComponent<ButtonShareFacebook>(), "menumi", confirm);
		World.Set(button.GetComponent<ButtonShareFacebook>(), "messageLoading", loading);
		World.Set(button.GetComponent<ButtonShareFacebook>(), "errorMessage", error);
		button.SetActive(true);
		Engine.RunFrames(1);
	}

	static GameObject Panel(string name)
	{
		GameObject go = World.Make(name, null, typeof(MeshRenderer));
		// Panels start inactive, and tests read activeSelf to tell which one is shown.
		go.transform.position = new Vector3(0, 100, 0);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Posts are numbered from 1, and each test reads the text of post_1.
	/// </summary>
	static string Posted(int n) { return File.ReadAllText(Path.Combine(FB.PostsFolder, "post_" + n + ".txt")); }

	[Fact]
	public void ShareTapsInitThenLoginThenPostTheScreenWithTheScore()
	{
		Scene(false);
		World.Tap(button);
		Assert.True(FB.IsInitialized);
		Assert.False(FB.IsLoggedIn);
		Engine.RunSeconds(1f);
		Assert.False(loading.activeSelf);

		World.Tap(button);
		Assert.True(FB.IsLoggedIn);
		Assert.True(confirm.activeSelf);
		Assert.False(error.activeSelf);
		Assert.Equal(128, FacebookManager.TextureProfile.width);
		// CurrentLevel 19 appears as Level 20 in the text, while score 7 and time 42 appear
		// unchanged.
		Assert.EndsWith("I made 7 points in just 42 seconds in the Level 20!", Posted(1));
		byte[] png = File.ReadAllBytes(Path.Combine(FB.PostsFolder, "post_1.png"));
		// The first four bytes are the PNG signature; width and height follow big-endian in the
		// IHDR chunk, so bytes 00 00 04 00 give 1024.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[0..4]);
		Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.Equal(Screen.height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);

		// After half a second the loading panel is off; by four seconds the confirmation is gone
		// and the button's collider is back on.
		Engine.RunSeconds(0.5f);
		Assert.False(loading.activeSelf);
		Engine.RunSeconds(3.5f);
		Assert.False(confirm.activeSelf);
		Assert.True(button.collider.enabled);
	}

	[Fact]
	public void SharePostsInSpanishAndAFailedPostShowsTheErrorPanel()
	{
		Scene(true);
		Application.systemLanguage = SystemLanguage.Spanish;
		World.Tap(button);
		Assert.EndsWith("Realicé 7 puntos en tan solo 42 segundos en el Nivel 20!", Posted(1));
		Assert.True(confirm.activeSelf);
		Engine.RunSeconds(4f);

		// The photos folder cannot be made: the post answers an error.
		Directory.Delete(FB.PostsFolder, true);
		// A plain file takes the folder's path so the folder cannot be made; finally deletes it so
		// later tests can post.
		File.WriteAllText(FB.PostsFolder, "");
		try {
			World.Tap(button);
			Assert.True(error.activeSelf);
			Assert.False(confirm.activeSelf);
			Engine.RunSeconds(0.5f);
			Assert.False(loading.activeSelf);
			Engine.RunSeconds(3.5f);
			Assert.False(error.activeSelf);
			Assert.True(button.collider.enabled);
		} finally {
			File.Delete(FB.PostsFolder);
		}
	}
}
