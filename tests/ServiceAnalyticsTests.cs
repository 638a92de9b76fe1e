/*
 * Checks the analytics hooks. A session starts once per run however many scenes carry a
 * FlurryStartSession, its key follows the dev-test flag, and no session starts without a release
 * key. Button taps also log events. Output is captured with ServiceKit.Stdout and searched for the
 * "[flurry]" lines the bindings print.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServiceAnalyticsTests
{
	/// <summary>
	/// The scene's only object holds FlurryStartSession and stays inactive until the flag and both
	/// keys are set, so its activation sees the final values.
	/// </summary>
	static void SessionScene(string name, bool devTest, string key)
	{
		Engine.RegisterScene(name, () => {
			GameObject go = new GameObject("Flurry");
			go.SetActive(false);
			FlurryStartSession start = go.AddComponent<FlurryStartSession>();
			start.useDevTestAPIVersion = devTest;
			start.flurryAPIKey = key;
			start.flurryAPIKeyDevTestVersion = "DEV-KEY";
			go.SetActive(true);
		});
	}

	[Fact]
	public void FlurrySessionStartsOncePerRunWithTheReleaseKey()
	{
		World.Fresh();
		// SessionStarted is static and carries over between tests, so it is cleared before any
		// scene loads.
		FlurryAnalyticsBinding.SessionStarted = false;
		SessionScene("Splash", false, "REL-KEY");
		SessionScene("MainMenu", false, "REL-KEY");
		string log = ServiceKit.Stdout(() => {
			Application.LoadLevel("Splash");
			Engine.RunFrames(2);
			Application.LoadLevel("MainMenu");
			Engine.RunFrames(2);
		});
		// Both scenes hold a session starter, yet exactly one StartSession line may appear.
		Assert.Single(log.Split('\n'), line => line.StartsWith("[flurry] StartSession:"));
		Assert.Contains("[flurry] StartSession: REL-KEY", log);
	}

	/// <summary>
	/// With the flag on, the dev key is sent even though a release key exists; with the flag off
	/// and an empty release key, nothing is sent and SessionStarted stays false.
	/// </summary>
	[Theory]
	[InlineData(true, "REL-KEY", "DEV-KEY")]
	[InlineData(false, "", null)]
	public void FlurrySessionKeyFollowsTheDevTestFlagAndNeedsAReleaseKey(bool devTest, string key, string sent)
	{
		World.Fresh();
		FlurryAnalyticsBinding.SessionStarted = false;
		SessionScene("Splash", devTest, key);
		string log = ServiceKit.Stdout(() => { Application.LoadLevel("Splash"); Engine.RunFrames(2); });
		if (sent == null) {
			Assert.DoesNotContain("[flurry] StartSession", log);
			Assert.False(FlurryAnalyticsBinding.SessionStarted);
		} else {
			// The trailing newline makes the key match in full, so a longer key that begins with
			// the expected one fails.
			Assert.Contains("[flurry] StartSession: " + sent + "\n", log);
		}
	}

	[Fact]
	public void ButtonAndMenuEventsReachFlurryAndGA()
	{
		World.Fresh();
		GA.API.Design.Events.Clear();
		GameObject promo = null, options = null;
		MenuKit.LoadMainMenu(kit => {
			promo = MenuKit.Button("Promo", kit.MainMenu.transform, new Vector3(200, -250, 0), typeof(ButtonSendFlurryEvent),
				"flurryEvent", "PromoTapped");
			options = MenuKit.Button("Options", kit.MainMenu.transform, new Vector3(300, -250, 0), typeof(ButtonGotoMenuSection),
				"buttonTag", "ButtonOptions", "menuSectionToGo", kit.AppRaterMenu);
		});
		// Waits out the menu's fade-in so its buttons accept taps.
		Engine.RunSeconds(2.1f);
		string log = ServiceKit.Stdout(() => { World.Tap(promo); World.Tap(options); });
		Assert.Contains("[flurry] LogEvent: PromoTapped timed=0", log);
		Assert.Contains("[flurry] LogEvent: ButtonOptions timed=0", log);
		// Only the ButtonGotoMenuSection tap reaches GA, named after its buttonTag with an
		// "event:" prefix; the promo event appears in the analytics log only.
		Assert.Equal(new[] { "event:ButtonOptions" }, GA.API.Design.Events.Select(e => e.Name).ToArray());
	}
}
