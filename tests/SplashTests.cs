using UnityEngine;
using Xunit;

public class SplashTests
{
	[Fact]
	public void SplashStoresTheMainMenuNameAndLoadsIt()
	{
		World.Fresh();
		// The stored name is expected to be replaced by "MainMenu".
		StatsManager.SetMainMenuLevelName("MainMenu_Standalone");   // a name stored by an earlier run
		Camera cam = World.Make("Main Camera", "MainCamera", typeof(Camera)).GetComponent<Camera>();
		SplashScreen splash = World.Make("Splash").AddComponent<SplashScreen>();
		splash.theCamera = cam;
		splash.textLoading = World.Make("Loading", null, typeof(MeshRenderer));
		splash.textLoading.renderer.enabled = false;
		splash.LogoIntroLoading = World.Make("LogoIntro");
		splash.LogosCorpLoading = World.Make("LogosCorp");

		Engine.RunSeconds(1f);
		Assert.Equal(new Vector3(500, 500, 0), splash.LogoIntroLoading.transform.position);
		// Allows up to 600 frames for the splash to load the main menu.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu", 600));
		Assert.Equal("MainMenu", StatsManager.GetMainMenuLevelName());
	}
}
