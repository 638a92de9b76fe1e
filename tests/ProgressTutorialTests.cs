/*
 * Tests the tutorial overlays in three situations. A menu button plays a three-frame flip-book
 * while the menu section is moved aside. A level plays its tutorial before the hero appears and
 * then destroys the overlay. Trigger volumes show and hide hint text and images as the hero passes
 * through them. Each test starts from World.Fresh, registers a scene builder with
 * Engine.RegisterScene, loads it with Application.LoadLevel and drives time with RunFrames,
 * RunSeconds or RunUntil.
 */
using System;
using UnityEngine;
using Xunit;

public class ProgressTutorialTests
{
	/// <summary>
	/// Makes three 1x1 textures named after name plus their index, so Frames("iphone") gives
	/// iphone0, iphone1 and iphone2; the tests identify the frame on screen by these names.
	/// </summary>
	static Texture2D[] Frames(string name)
	{
		Texture2D[] frames = new Texture2D[3];
		for (int i = 0; i < frames.Length; i++) frames[i] = new Texture2D(1, 1) { name = name + i };
		return frames;
	}

	/// A tutorial overlay: a root (tagged TutorialPlane in levels) with a BGK plane and the
	/// flip-book quad.
	static AnimatedTexture Tutorial(string tag)
	{
		GameObject root = ProgressScene.Part("Tutorial", null, tag);
		root.transform.position = new Vector3(0f, 1f, 2f);
		GameObject bgk = ProgressScene.Part("BGK", root.transform, null, typeof(MeshRenderer), typeof(BoxCollider));
		bgk.renderer.enabled = false;
		GameObject quad = ProgressScene.Part("Flipbook", root.transform, null, typeof(MeshRenderer));
		// The quad stays inactive while the AnimatedTexture is added and its sequences are set, so
		// the component's Awake and OnEnable run only at the final SetActive(true), when the
		// frames are already assigned.
		quad.SetActive(false);
		AnimatedTexture flip = quad.AddComponent<AnimatedTexture>();
		flip.imagesequenceIpad = Frames("ipad");
		flip.imagesequenceIphone = Frames("iphone");
		quad.renderer.enabled = false;
		quad.SetActive(true);
		return flip;
	}

	[Theory]
	[InlineData(typeof(ButtonStartTutorial))]
	[InlineData(typeof(MenuButton))]
	public void MenuTutorialButtonPlaysTheFlipBookAwayFromTheMenu(Type buttonType)
	{
		World.Fresh();
		AnimatedTexture flip = null;
		GameObject button = null, menu = null;
		Engine.RegisterScene("MainMenu", () => {
			ProgressScene.MakeCamera();
			World.Make("AudioManager", null, typeof(AudioManager));
			menu = ProgressScene.Part("TutorialsMenuGUI", null, "MenuSection");
			flip = Tutorial(null);
			button = ProgressScene.Part("TutorialButton", null, null, typeof(MeshRenderer), typeof(BoxCollider));
			button.SetActive(false);
			Component b = button.AddComponent(buttonType);
			// ButtonStartTutorial gets the flip-book directly through its tutorialToShow field;
			// MenuButton is set to ShowTutorial with the parameter "Tutorial", the same name as
			// the overlay root.
			if (b is MenuButton mb) { mb.ButtonType = MenuButtonType.ShowTutorial; mb.TypeParameters = "Tutorial"; }
			else World.Set(b, "tutorialToShow", flip);
			button.transform.position = new Vector3(0f, -2f, -5f);
			button.SetActive(true);
		});
		Application.LoadLevel("MainMenu");
		// Two frames let the scene's components start, and the flip-book must still be hidden
		// before any tap.
		Engine.RunFrames(2);
		Assert.False(flip.renderer.enabled);

		// These checks run without advancing a frame, so the tap itself must move the menu to x
		// 1500 and show both the flip-book and its BGK backing plane.
		World.Tap(button);
		Assert.Equal(1500f, menu.transform.position.x);
		Assert.True(flip.renderer.enabled);
		Assert.True(flip.transform.parent.Find("BGK").renderer.enabled);
		// At 1.2 s the second frame of the iPhone sequence is on screen.
		Engine.RunSeconds(1.2f);
		Assert.Equal("iphone1", flip.renderer.material.mainTexture.name);

		// A further 2.5 s, 3.7 s after the tap, playback has ended: the menu is back at x 0, the
		// flip-book is hidden and the backing plane's collider is off.
		Engine.RunSeconds(2.5f);
		Assert.Equal(0f, menu.transform.position.x);
		Assert.False(flip.renderer.enabled);
		Assert.False(flip.transform.parent.Find("BGK").collider.enabled);
	}

	[Fact]
	public void LevelTutorialPlaysThenOpensTheDoor()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		AnimatedTexture flip = null;
		// Unlike the menu test, this overlay root carries the TutorialPlane tag.
		Engine.RegisterScene("Level001", () => { ProgressScene.Level(60); flip = Tutorial("TutorialPlane"); });
		Application.LoadLevel("Level001");
		Engine.RunFrames(1);
		// The root is taken now because the overlay is expected to be destroyed, after which it
		// can no longer be reached through flip.
		GameObject root = flip.transform.parent.gameObject;

		Engine.RunSeconds(2f);
		Assert.True(flip.renderer.enabled);
		// Two seconds in, the tutorial still shows and no Player exists yet.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(Player)));

		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(Player)) != null, 300));
		// Unity's overloaded == reports a destroyed object as null, so this passes once the root
		// is destroyed; Assert.Null would only test the reference itself.
		Assert.True(root == null);
	}

	/// <summary>
	/// Builds a receiver that sends the given TutorialSlideshows event, Show or Hide, to target.
	/// </summary>
	static BaseEventReciever Target(GameObject target, TutorialSlideshowsEventList what)
	{
		return new BaseEventReciever(target, BaseEventSystemType.TutorialSlideshows) { TutorialSlideshowsEventList = what };
	}

	/// <summary>
	/// Builds a thin trigger 0.2 tall at height y; go.collider is used, so Part must give the
	/// object a collider, which is then marked as a trigger. The trigger runs every receiver passed
	/// in.
	/// </summary>
	static TriggerManager Trigger(string name, float y, params BaseEventReciever[] targets)
	{
		GameObject go = ProgressScene.Part(name, null);
		go.transform.position = new Vector3(0f, y, 0f);
		go.transform.localScale = new Vector3(1f, 0.2f, 1f);
		TriggerManager trigger = go.AddComponent<TriggerManager>();
		go.collider.isTrigger = true;
		trigger.ObjectsToExecute.AddRange(targets);
		return trigger;
	}

	[Fact]
	public void TriggerEnteredByTheHeroShowsAndHidesTutorialTextAndFlipBook()
	{
		World.Fresh();
		ProgressScene.Progress(500);
		TutorialText text = null;
		AnimatedTextureEventBased flip = null;
		Engine.RegisterScene("Level002", () => {
			ProgressScene.Level(60);
			text = ProgressScene.Part("Hint", null, null, typeof(MeshRenderer), typeof(TextMesh), typeof(TutorialText)).GetComponent<TutorialText>();
			text.TextiPad = "Tilt to fall";
			GameObject quad = ProgressScene.Part("HintImages", null, null, typeof(MeshRenderer));
			quad.SetActive(false);
			flip = quad.AddComponent<AnimatedTextureEventBased>();
			flip.imagesequenceIpad = Frames("ipad");
			flip.imagesequenceIphone = Frames("iphone");
			quad.SetActive(true);
			// ShowHints sits above HideHints (y 2.2 over 1.2), so a hero moving down crosses Show
			// first and Hide later; each trigger targets both the text and the image quad.
			Trigger("ShowHints", 2.2f, Target(text.gameObject, TutorialSlideshowsEventList.Show), Target(quad, TutorialSlideshowsEventList.Show));
			Trigger("HideHints", 1.2f, Target(text.gameObject, TutorialSlideshowsEventList.Hide), Target(quad, TutorialSlideshowsEventList.Hide));
		});
		Application.LoadLevel("Level002");
		Engine.RunFrames(2);
		Assert.False(text.renderer.enabled);
		Assert.False(flip.renderer.enabled);

		// Waits for both to appear, checks that the text came from TextiPad and that the image
		// starts on the first iPhone frame, then waits for both to hide.
		Assert.True(Engine.RunUntil(() => text.renderer.enabled && flip.renderer.enabled, 300));
		Assert.Equal("Tilt to fall", text.GetComponent<TextMesh>().text);
		Assert.Equal("iphone0", flip.renderer.material.mainTexture.name);
		Assert.True(Engine.RunUntil(() => !text.renderer.enabled && !flip.renderer.enabled, 300));
	}
}
