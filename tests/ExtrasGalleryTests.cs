/*
 * Checks the main menu gallery: a grid of 41 image buttons locked by level progress, the
 * achievements reported for each unlocked set, and the image view that opens on a tap and pages
 * through unlocked images. Before building, Scene sets the Level080 medal count and the unlocked
 * levels, clears reported progress and initializes the GameCenter singleton. Lock state and
 * reports therefore come from those stats. The view starts parked at 10000,10000, and opening it
 * swaps its position with the grid's. Shown reads which image the view's texture holds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using Xunit;

public class ExtrasGalleryTests
{
	/// <summary>
	/// The grid section's position; an opened view is expected to move exactly here.
	/// </summary>
	static readonly Vector3 Center = new Vector3(512, -384, 0);
	const string Ach = "com.quadelio.welsaria.grabbity.";

	Camera cam;
	GalleryMenuGUI menu;
	GalleryTexture tex;
	GameObject view, nextButton, prevButton;
	Texture2D[] images;

	// The main menu's gallery: the button grid section and the image view section (parked away), as the scene holds them.
	void Scene(int medalsLevel080, params string[] unlocked)
	{
		World.Fresh();
		StatsManager.SetNumberOfMedalsLevel("Level080", medalsLevel080);
		Social.ReportedProgress.Clear();
		GameCenterSingleton.Instance.Initialize();
		foreach (string level in unlocked) StatsManager.SetLevelLocked(level, false);
		cam = World.OrthoCamera(new Vector3(512, -384, -100), 384);

		Texture2D lockedTex = ExtrasKit.Texture(8, 8, "Locked"), normalTex = ExtrasKit.Texture(8, 8, "Normal");
		GameObject button = World.Prefab("GalleryButton", null, go =>
		{
			GalleryButton b = go.AddComponent<GalleryButton>();
			ExtrasKit.Box(go, 80);
			World.Set(b, "lockedTexture", lockedTex);
			World.Set(b, "normalTexture", normalTex);
			World.Child(go, "Number", null, typeof(MeshRenderer), typeof(TextMesh));
		});

		images = new Texture2D[41];
		// Image 7 is twice as wide as the others so the wide-image scaling can be checked.
		for (int i = 0; i < images.Length; i++) images[i] = ExtrasKit.Texture(i == 7 ? 2048 : 1024, 768, "Image" + i);
		view = World.Build("GalleryGUI", "MenuSection", go =>
		{
			go.transform.position = new Vector3(10000, 10000, 0);
			tex = World.Child(go, "Image", null, typeof(MeshRenderer), typeof(GalleryTexture)).GetComponent<GalleryTexture>();
			tex.imagesequence = images;
			World.Set(go.AddComponent<GalleryGUI>(), "galleryTex", tex);
			nextButton = ExtrasKit.MenuButton(go, "Next", "GotoNextImage", new Vector3(300, -300, 0), 80);
			prevButton = ExtrasKit.MenuButton(go, "Previous", "GotoPreviousImage", new Vector3(-300, -300, 0), 80);
		});
		World.Build("GalleryMenu", "MenuSection", go =>
		{
			go.transform.position = Center;
			menu = go.AddComponent<GalleryMenuGUI>();
			World.Set(menu, "galleryTex", tex);
			World.Set(menu, "galleryButton", button);
		});
		Engine.RunFrames(1);
	}

	GalleryButton[] Buttons { get { return menu.GetComponentsInChildren<GalleryButton>(); } }

	/// <summary>
	/// Gives -1 when the shown texture is none of the images.
	/// </summary>
	int Shown { get { return System.Array.IndexOf(images, tex.renderer.material.mainTexture); } }

	void Tap(GameObject target)
	{
		World.Tap(target, cam);
		Engine.RunSeconds(0.6f);   // taps switch every button collider off for 0.55 s
	}

	[Fact]
	public void TappingAnUnlockedButtonOpensTheImageViewAtThatImage()
	{
		// Buttons 0 to 14 are open here: five images, plus five for each listed level. The wrap
		// from 14 to 0 below bears this out.
		Scene(0, "Level021", "Level031");
		Tap(Buttons[12].gameObject);
		Engine.RunSeconds(0.5f);

		Assert.Equal(12, Shown);
		Assert.Equal(Center, view.transform.position);
		Assert.Equal(1f, view.transform.localScale.x, 3);
		Assert.Equal(new Vector3(10000, 10000, 0), menu.transform.position);
		Assert.Equal(Vector3.zero, menu.transform.localScale);

		// The view's next and previous buttons step through the unlocked images, wrapping past the locked ones.
		Tap(nextButton);
		Assert.Equal(13, Shown);
		Tap(nextButton);
		Tap(nextButton);
		Assert.Equal(0, Shown);
		Tap(prevButton);
		Assert.Equal(14, Shown);
	}

	[Fact]
	public void ButtonsLockByProgressAndReportTheGalleryAchievements()
	{
		Scene(0, "Level021", "Level031", "Level041");
		GalleryButton[] buttons = Buttons;
		Assert.Equal(41, buttons.Length);
		Assert.Equal("13", buttons[12].GetComponentInChildren<TextMesh>().text);
		// Local grid positions run ten per row, 90 apart in x from -460, with rows 140 apart. For
		// example, button 23 is row 2, column 3, and buttons 30 and 40 both sit in column 0.
		Assert.Equal(new Vector3(-190, 45, 0), buttons[23].transform.localPosition);
		Assert.Equal(new Vector3(-460, -95, 0), buttons[30].transform.localPosition);
		Assert.Equal(new Vector3(-460, -235, 0), buttons[40].transform.localPosition);   // a fifth row, clear of button 30
		for (int i = 0; i < 41; i++)
		{
			// With three levels listed, buttons 0 to 19 are open. Locked buttons show the locked
			// texture and hide their number.
			Assert.Equal(i > 19, buttons[i].Locked);
			Assert.Equal(i > 19 ? "Locked" : "Normal", buttons[i].renderer.material.mainTexture.name);
			Assert.Equal(i <= 19, buttons[i].GetComponentInChildren<TextMesh>().renderer.enabled);
		}
		// The sorted set makes the check independent of report order: one achievement id is
		// expected per listed level.
		Assert.Equal(new[] { Ach + "firstGallery", Ach + "secondGallery", Ach + "thirdGallery" },
			new System.Collections.Generic.SortedSet<string>(Social.ReportedProgress.Keys));

		// A tap on a locked button opens nothing.
		Tap(buttons[25].gameObject);
		Assert.Equal(new Vector3(10000, 10000, 0), view.transform.position);
		Assert.Equal(0, Shown);
	}

	[Fact]
	public void AButtonOpensTheViewOnlyOnAReleaseThatFollowsAPressOnIt()
	{
		Scene(0);
		Vector3 at = Buttons[3].transform.position;
		// The second point is 70 units below the button, outside the 80-unit box each button gets.
		Vector2 on = World.ScreenPoint(at, cam), beside = World.ScreenPoint(at + new Vector3(0, -70, 0), cam);
		// Press on and release beside, then press beside and release on; neither pairing should
		// open the view.
		World.Slide(on, beside);
		World.Slide(beside, on);
		Engine.RunSeconds(1f);
		Assert.Equal(new Vector3(10000, 10000, 0), view.transform.position);
	}

	[Fact]
	public void TheLastSetNeedsAMedalOnLevel080()
	{
		string[] all = { "Level021", "Level031", "Level041", "Level051", "Level061", "Level071" };
		Scene(0, all);
		// Six levels open buttons 0 to 34; the last six, 35 to 40, also need a medal on Level080.
		Assert.True(Buttons[35].Locked);
		Assert.False(Buttons[34].Locked);
		Assert.False(Social.ReportedProgress.ContainsKey(Ach + "seventhGallery"));
		GalleryGUI gui = view.GetComponent<GalleryGUI>();
		tex.SetTexture(34);
		// Next from 34 wraps to 0 because 35 is locked, and Previous goes back to 34.
		gui.GotoNextImage();
		Assert.Equal(0, Shown);
		gui.GotoPreviousImage();
		Assert.Equal(34, Shown);

		// Rebuilding with one medal unlocks the last set and reports its achievement with progress
		// 110.
		Scene(1, all);
		Assert.False(Buttons[40].Locked);
		Assert.Equal(110.0, Social.ReportedProgress[Ach + "seventhGallery"]);
		gui = view.GetComponent<GalleryGUI>();
		// Previous from 0 now wraps to 40, and Next from 34 reaches 35.
		gui.GotoPreviousImage();
		Assert.Equal(40, Shown);
		tex.SetTexture(34);
		gui.GotoNextImage();
		Assert.Equal(35, Shown);
	}

	[Fact]
	public void ImagesKeepTheirAspectAndWideOnesAreDrawnSmaller()
	{
		Scene(0);
		// X scale is negative and follows the aspect ratio at height 2: 1024 by 768 gives about
		// -2.667 by -2.
		Assert.Equal(new Vector3(-2f * 1024 / 768, -2f, 1f), tex.transform.localScale);
		tex.SetTexture(7);   // 2048 x 768: would reach x below -4
		// At height 2 the wide image would be 5.33 wide; at 1.5 it is 1.5 * 2048 / 768 = 4.
		Assert.Equal(new Vector3(-1.5f * 2048 / 768, -1.5f, 1f), tex.transform.localScale);
		// A missing image leaves the shown one in place.
		images[3] = null;
		tex.SetTexture(3);
		Assert.Equal(7, Shown);
	}
}
