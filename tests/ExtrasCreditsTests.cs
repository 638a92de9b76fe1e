/*
 * Drives the extras credits panel through its buttons and frame-stepped time, and checks which
 * credit lines appear, when, how they look and when they go away. Each test first calls Scene,
 * which builds a fresh world with a camera, a credit-line prefab and the extras section, then runs
 * one frame. Watch steps one frame at a time and records only lines it has not seen before. Its
 * times are therefore appearance times, which later assertions use as reference points.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ExtrasCreditsTests
{
	Camera cam;
	CreditsMenuGUI credits;
	GameObject startButton, backButton;
	Material title;

	// The extras section: its credits button, and the credits panel with its back button.
	void Scene(TextAsset text)
	{
		World.Fresh();
		cam = World.OrthoCamera(new Vector3(0, 0, -10), 5);
		title = new Material(Shader.Find("Title"));
		title.name = "Title";
		GameObject line = World.Prefab("Credit", "SingleCreditGUI", go =>
		{
			go.AddComponent<MeshRenderer>();
			go.AddComponent<CreditGUI>().matTitle = title;
		});
		World.Build("ExtrasMenu", "MenuSection", go =>
		{
			ExtrasGUI extras = go.AddComponent<ExtrasGUI>();
			startButton = ExtrasKit.MenuButton(go, "CreditsButton", "StartCredits", new Vector3(-2, -3, 0), 1);
			GameObject panel = World.Child(go, "Credits");
			credits = extras.credits = panel.AddComponent<CreditsMenuGUI>();
			credits.credits = text;
			credits.creditPrefab = line;
			backButton = ExtrasKit.MenuButton(panel, "BackButton", "StopCredits", new Vector3(2, -3, 0), 1);
		});
		Engine.RunFrames(1);
	}

	/// <summary>
	/// Credit lines are found by the tag that Scene gives the prefab, so every spawned line counts
	/// and nothing else does.
	/// </summary>
	static GameObject[] Lines() { return GameObject.FindGameObjectsWithTag("SingleCreditGUI"); }

	// Runs the frames for the given time and lists each line as it appears: text and appearance time.
	static List<(string text, float time, GameObject go)> Watch(float seconds)
	{
		var seen = new List<(string, float, GameObject)>();
		// Lines already present before the call are seeded as known, so only lines that appear
		// during this window are reported.
		var known = new HashSet<GameObject>(Lines());
		float end = Time.time + seconds;
		// The small margin keeps float error in Time.time from running one extra frame past the
		// window.
		while (Time.time < end - 0.0001f)
		{
			Engine.RunFrames(1);
			foreach (GameObject go in Lines())
				if (known.Add(go)) seen.Add((go.GetComponent<TextMesh>().text, Time.time, go));
		}
		return seen;
	}

	[Fact]
	public void CreditsButtonRollsTheCreditsUpwardsAndBackStopsThem()
	{
		Scene(World.Data("credits.txt"));
		float start = Time.time;
		World.Tap(startButton, cam);
		var lines = Watch(1.6f);
		Assert.Single(lines);
		Assert.Equal("Credits", lines[0].text);
		GameObject first = lines[0].go;
		Assert.Same(credits.transform, first.transform.parent);
		Assert.StartsWith("Title", first.renderer.material.name);
		Assert.Equal(CreditType.Title, first.GetComponent<CreditGUI>().Type);

		// Half way through its 5 s it has risen 180 units from -180, fully faded in.
		Engine.RunSeconds(2.5f - (Time.time - lines[0].time));
		Assert.InRange(first.transform.localPosition.y, -3f, 3f);
		Assert.Equal(1f, first.renderer.material.color.a, 2);
		Assert.Equal(2, Lines().Length);
		// 2.5 s plus 2.6 s passes the line's 5 s life. Unity's overloaded == makes a destroyed
		// object compare equal to null.
		Engine.RunSeconds(2.6f);
		Assert.True(first == null);

		// The list loops after a 5 s pause.
		var again = Watch(3f);
		Assert.Equal("Credits", again[0].text);
		Assert.Equal(lines[0].time + 6.2f, again[0].time, 1);

		World.Tap(backButton, cam);
		// Back does not clear lines at once; they are gone one second later.
		Assert.NotEmpty(Lines());
		Engine.RunSeconds(1f);
		Assert.Empty(Lines());
		// Eight seconds is more than a full loop plus its 5 s pause, so no new line proves rolling
		// has stopped.
		Assert.Empty(Watch(8f));
	}

	[Fact]
	public void CommentLinesAreSkippedTitlesLoseTheirMarkAndLinesFollowEvery0_6s()
	{
		// The // line is skipped, and the leading - marks Team as a title; the dash is stripped
		// from the shown text.
		Scene(ExtrasKit.Text("// the team\n-Team\nAnna\nBo\n"));
		credits.StartCredits();
		var lines = Watch(9f);
		Assert.Equal(new[] { "Team", "Anna", "Bo", "Team", "Anna" }, lines.ConvertAll(l => l.text));
		// Appearance times are absolute Time.time values from the fresh world, compared to one
		// decimal.
		Assert.Equal(1.5f, lines[0].time, 1);
		Assert.Equal(0.6f, lines[1].time - lines[0].time, 1);
		Assert.Equal(0.6f, lines[2].time - lines[1].time, 1);
		// 5.6 s is the 0.6 s line spacing plus the 5 s pause before the list loops back to its
		// title.
		Assert.Equal(5.6f, lines[3].time - lines[2].time, 1);
		Assert.Equal(CreditType.Title, lines[3].go.GetComponent<CreditGUI>().Type);
		Assert.Equal(CreditType.Normal, lines[4].go.GetComponent<CreditGUI>().Type);
		Assert.DoesNotContain("Title", lines[4].go.renderer.material.name);
	}
}
