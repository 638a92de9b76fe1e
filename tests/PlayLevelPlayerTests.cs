/*
 * These tests load the default level, wait for the door to hand the hero over through Spawn, and
 * then drive it with fake touches and accelerometer readings. They check position, velocity,
 * kinematic state, playing animation clips and PlayerPrefs counters. They rely on the floor top
 * being at 0.5 and the hero's half height being 0.5, so a standing hero rests at y = 1.
 */
using UnityEngine;
using Xunit;

public class PlayLevelPlayerTests
{
	[Fact]
	public void DoorSpawnsTheHeroWhichLandsAndJumpsOnATap()
	{
		PlayLevel l = PlayLevel.Load();
		// During the door's entrance, l.Hero is null at first; up to 120 frames are allowed for it
		// to appear.
		Assert.True(Engine.RunUntil(() => l.Hero != null, 120));
		Player hero = l.Hero;
		Assert.Equal(new Vector3(0f, 1.2f, -0.15f), hero.transform.position);
		// While entering, the hero is kinematic and sits at z = -0.15, in front of the play plane.
		Assert.True(hero.rigidbody.isKinematic);
		Assert.True(l.Door.GetComponentInChildren<Animation>().IsPlaying("OpenClose"));
		Assert.True(hero.GetComponentInChildren<Animation>().IsPlaying("Enter"));
		Assert.NotNull(GameObject.Find("PumpkinHead(Clone)"));

		// Spawn ends the entrance: physics takes over, and the level's coin count starts at zero.
		l.Spawn();
		Assert.False(hero.rigidbody.isKinematic);
		Assert.Equal(0, StatsManager.GetCoinsAmountLevel());
		Engine.RunSeconds(1.5f);
		// Lands on the floor (top at 0.5) and stands upright: the capsule's half height is 0.5.
		Assert.Equal(1f, hero.transform.position.y, 1);
		// The hero is moved onto the play plane at z = 0 once it has control.
		Assert.Equal(0f, hero.transform.position.z);
		Assert.True(hero.rigidbody.velocity.magnitude < 0.1f);
		Assert.True(Vector3.Angle(hero.transform.up, Vector3.up) < 1f);
		Assert.True(hero.GetComponentInChildren<Animation>().IsPlaying("Stand"));

		// A tap anywhere jumps off the ground's normal.
		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Began));
		Engine.RunFrames(1);
		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Ended));
		// The jump is counted during the frame in which the touch began, before the Ended touch is
		// processed.
		Assert.Equal(1, PlayerPrefs.GetInt("Jumps"));
		Engine.RunFrames(10);
		Assert.True(hero.transform.position.y > 1.2f);
		Assert.True(Engine.RunUntil(() => hero.rigidbody.velocity.magnitude < 0.01f, 120));
		Assert.Equal(1f, hero.transform.position.y, 1);
		// After landing, the count is still 1: one tap gives exactly one jump.
		Assert.Equal(1, PlayerPrefs.GetInt("Jumps"));
	}

	[Fact]
	public void HeroTurnsToGravityAndWalksRunsThenSlidesDownATilt()
	{
		PlayLevel l = PlayLevel.Load();
		Player hero = l.Spawn();
		Engine.RunSeconds(0.5f);
		Animation anim = hero.GetComponentInChildren<Animation>();

		// A reading of (0.15, -1, 0) tilts gravity slightly to the right. The hero speeds up in
		// steps: over 0.8 it walks, over 1.55 it runs, and over 2.05 it slides.
		Input.SetAcceleration(new Vector3(0.15f, -1f, 0f));
		Assert.True(Engine.RunUntil(() => hero.rigidbody.velocity.x > 0.8f, 120));
		Assert.True(anim.IsPlaying("Walk"));
		Assert.True(Engine.RunUntil(() => hero.rigidbody.velocity.x > 1.55f, 120));
		Assert.True(anim.IsPlaying("Run"));
		Assert.True(Engine.RunUntil(() => hero.rigidbody.velocity.x > 2.05f, 120));
		Assert.True(anim.IsPlaying("Slide"));
		// Its up turns against gravity.
		Assert.True(Vector3.Angle(hero.transform.up, -Physics.gravity) < 1f);
		Assert.Equal(1f, hero.transform.position.y, 1);
	}

	[Theory]
	[InlineData(SurfaceType.Sticky, "WalkSticky", "Walk")]
	[InlineData(SurfaceType.Slippery, "Walk", "Slide")]
	public void SurfaceChangesTheGaitAndLetsTheHeroGrab(SurfaceType type, string walking, string sliding)
	{
		PlayLevel l = PlayLevel.Load(extras: lv =>
		{
			// The floor becomes a surface: its collider tagged Surface under the Surface object.
			GameObject root = World.Make("Surface");
			root.AddComponent<Surface>().Type = type;
			// The floor keeps its collider but is tagged Surface and reparented, so it is found
			// through the Surface root's type.
			lv.Floor.tag = "Surface";
			lv.Floor.transform.parent = root.transform;
		});
		Player hero = l.Spawn();
		Engine.RunSeconds(0.5f);
		Animation anim = hero.GetComponentInChildren<Animation>();

		// Holding a touch jumps, and the hero grabs the surface (not tagged Wall) it lands on.
		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Began));
		// A grab shows up as the rigidbody turning kinematic, reached while the touch is still
		// held.
		Assert.True(Engine.RunUntil(() => hero.rigidbody.isKinematic, 120));
		Assert.True(anim.IsPlaying("Grab"));
		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Ended));
		Engine.RunFrames(2);
		Assert.False(hero.rigidbody.isKinematic);
		Engine.RunSeconds(0.5f);

		Input.SetAcceleration(new Vector3(0.15f, -1f, 0f));
		Assert.True(Engine.RunUntil(() => hero.rigidbody.velocity.x > 0.8f, 120));
		// On a sticky surface, walking uses WalkSticky, and at sliding speed the hero still plays
		// Walk. On a slippery one the usual Walk gives way to Slide.
		Assert.True(anim.IsPlaying(walking));
		Assert.True(Engine.RunUntil(() => hero.rigidbody.velocity.x > 2.05f, 120));
		Assert.True(anim.IsPlaying(sliding));
	}

	[Fact]
	public void GrabbingHoldsTheHeroAgainstGravityUntilReleased()
	{
		PlayLevel l = PlayLevel.Load();
		Player hero = l.Spawn();
		Engine.RunSeconds(0.5f);
		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Began));
		Assert.True(Engine.RunUntil(() => hero.rigidbody.isKinematic, 120));
		Vector3 held = hero.transform.position;

		// Gravity turned upside down does not pull a grabbing hero off.
		Input.SetAcceleration(new Vector3(0f, 1f, 0f));
		Engine.RunSeconds(0.5f);
		// The position must match exactly: a kinematic grabbing hero is not moved by the flipped
		// gravity.
		Assert.Equal(held, hero.transform.position);

		Input.SetTouches(PlayLevel.Touch(new Vector2(20f, 20f), TouchPhase.Ended));
		Engine.RunSeconds(0.5f);
		// Once released, the upward gravity carries the hero more than 0.5 above where it held on.
		Assert.True(hero.transform.position.y > held.y + 0.5f);
	}

	[Fact]
	public void TouchHeldOnTheHeroKillsItAsSuicide()
	{
		PlayLevel l = PlayLevel.Load();
		Player hero = l.Spawn();
		Engine.RunSeconds(0.5f);
		// The hero's world position is turned into a screen point through the level camera, so the
		// touch lands on the hero.
		Vector2 onHero = World.ScreenPoint(hero.transform.position, l.Camera);

		// Released within 0.05 s (two frames): no kill. A touch beside the hero: no kill.
		Input.SetTouches(PlayLevel.Touch(onHero, TouchPhase.Began));
		Engine.RunFrames(2);
		Input.SetTouches(PlayLevel.Touch(onHero, TouchPhase.Ended));
		Engine.RunSeconds(1f);
		Input.SetTouches(PlayLevel.Touch(onHero + new Vector2(200f, 0f), TouchPhase.Began));
		Engine.RunSeconds(0.2f);
		// Calling SetTouches with no arguments clears all touches.
		Input.SetTouches();
		Engine.RunSeconds(1f);
		Assert.False(hero.IsDead);

		// The point is worked out again because the hero may have moved during the earlier
		// touches.
		onHero = World.ScreenPoint(hero.transform.position, l.Camera);
		Input.SetTouches(PlayLevel.Touch(onHero, TouchPhase.Began));
		// A touch held on the hero for 0.1 seconds is past the hold needed, and the hero dies.
		Engine.RunSeconds(0.1f);
		Assert.True(hero.IsDead);
		Assert.Equal(1, PlayerPrefs.GetInt("SuicideDeaths"));
		Assert.Equal(1, PlayerPrefs.GetInt("Deaths"));
	}
}
