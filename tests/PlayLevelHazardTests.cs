/*
 * Each test loads a PlayLevel whose extras callback adds one hazard, built inactive through Trap
 * so its serialized fields are set before the component wakes. The test then spawns the hero, runs
 * the engine for a time or until a condition holds, and checks the hero's state together with
 * PlayerPrefs counters named after the cause of death. The sound-slot tests reset static counters
 * on Saw, Fan and Barricade and set Player.CurrentArea first, because those values are static and
 * carry over between tests.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayLevelHazardTests
{
	/// An object built inactive so its fields are set before Awake; `setup` adds parts and fields.
	static GameObject Trap(string name, Vector3 at, Quaternion rotation, Action<GameObject> setup)
	{
		return World.Build(name, null, go => {
			// Position and rotation are applied before setup, so the children and colliders that
			// setup adds are placed under an already turned parent.
			go.transform.position = at;
			go.transform.rotation = rotation;
			setup(go);
		});
	}

	/// <summary>
	/// The helper spawns the hero and waits up to the given number of frames for it to die. It then
	/// requires exactly one death, both under the reason's counter and in the total. For example,
	/// the reason "Saw" reads SawDeaths. A second death or a leftover count from an earlier run
	/// fails the check.
	/// </summary>
	static Player DiesBy(PlayLevel l, string reason, int frames = 400)
	{
		Player hero = l.Spawn();
		Assert.True(Engine.RunUntil(() => hero.IsDead, frames), "hero survived");
		Assert.Equal(1, PlayerPrefs.GetInt(reason + "Deaths"));
		Assert.Equal(1, PlayerPrefs.GetInt("Deaths"));
		return hero;
	}

	[Theory]
	// Falling onto the spikes from 3 units is faster than their tolerance; stepping down is not.
	[InlineData(4f, true)]
	[InlineData(1.2f, false)]
	public void SpikesKillAboveTheirSpeedTolerance(float doorHeight, bool dies)
	{
		PlayLevel l = PlayLevel.Load(doorHeight: doorHeight, extras: lv =>
		{
			GameObject spikes = World.Make("Spikes", null, typeof(Spikes));
			spikes.transform.position = new Vector3(0f, 0.65f, 0f);
			// The trigger sits two levels down (Spikes, then Model, then Tips) and is tagged
			// Spikes. It is a thin slab, 0.3 tall, at the spikes' height of 0.65.
			BoxCollider tips = World.Child(World.Child(spikes, "Model"), "Tips", "Spikes", typeof(BoxCollider)).GetComponent<BoxCollider>();
			tips.isTrigger = true;
			tips.size = new Vector3(1f, 0.3f, 1f);
		});
		Player hero = l.Spawn();
		Engine.RunSeconds(1.5f);
		Assert.Equal(dies, hero.IsDead);
		// The SpikeDeaths counter must follow IsDead exactly: one on a kill, zero when the hero
		// survives.
		Assert.Equal(dies ? 1 : 0, PlayerPrefs.GetInt("SpikeDeaths"));
	}

	[Fact]
	public void SawRollsIntoTheHeroAndKillsIt()
	{
		// The saw starts 8 units left of the hero at hero height and rolls right at speed 2. A
		// kinematic body carries a 0.3-radius trigger blade.
		PlayLevel l = PlayLevel.Load(extras: lv => Trap("Saw", new Vector3(-8f, 1f, 0f), Quaternion.identity, go =>
		{
			go.AddComponent<AudioSource>();
			go.AddComponent<Rigidbody>().isKinematic = true;
			SphereCollider blade = go.AddComponent<SphereCollider>();
			blade.radius = 0.3f;
			blade.isTrigger = true;
			Saw saw = go.AddComponent<Saw>();
			World.Set(saw, "isDispenser", false);
			World.Set(saw, "initialDirection", SawInitialDirection.Right);
			World.Set(saw, "speed", 2f);
			World.Set(saw, "sawChargeSound", lv.Clip);
			World.Set(saw, "sawLoopSound", lv.Clip);
		}));
		Player hero = DiesBy(l, "Saw");
		// At the moment of death the saw must be within 0.7 units of the hero horizontally, so the
		// kill happened on contact as it rolled in.
		Assert.True(Mathf.Abs(GameObject.Find("Saw").transform.position.x - hero.transform.position.x) < 0.7f);
	}

	/// A saw at (-8, 4) turned right, its loop and charge sounds placeholders.
	static Saw MakeSaw(PlayLevel lv, bool dispenser)
	{
		// World.Set here takes name and value pairs. The saw gets no collider or rigidbody, and
		// its height of 4 keeps it clear of the hero's area.
		return Trap("Saw", new Vector3(-8f, 4f, 0f), Quaternion.identity, go =>
		{
			go.AddComponent<AudioSource>();
			World.Set(go.AddComponent<Saw>(), "isDispenser", dispenser, "initialDirection", SawInitialDirection.Right,
				"sawChargeSound", lv.Clip, "sawLoopSound", lv.Clip);
		}).GetComponent<Saw>();
	}

	[Fact]
	public void DispensedSawFliesPastASmasherToTheWall()
	{
		Saw saw = null;
		PlayLevel.Load(extras: lv =>
		{
			// The smasher block at x = -4 sits between the saw's start at -8 and the plain wall at
			// 2.
			PlayLevel.Wall(new Vector3(-4f, 4f, 0f), Vector3.one, "Smasher").layer = LayerMask.NameToLayer("Smashers");
			PlayLevel.Wall(new Vector3(2f, 4f, 0f), Vector3.one);
			saw = MakeSaw(lv, true);
		});
		// Smashers are ignored by default: the saw's run ends at the wall, not at the smasher.
		Assert.True(Engine.RunUntil(() => saw.transform.position.x > -2f, 300), "x " + saw.transform.position.x);
	}

	[Fact]
	public void RollingSawHoldsOneLoopSoundSlotAndGivesItBackWhenReset()
	{
		// Both values are static, so they are set before loading to give the saw's sound
		// bookkeeping a known start.
		Saw.NumberOfSawSounds = 0;
		Player.CurrentArea = PlayerArea.Playroom;
		Saw saw = null;
		PlayLevel.Load(extras: lv => saw = MakeSaw(lv, false));
		Engine.RunFrames(2);
		// Started again by a button while it rolls.
		saw.Activate();
		Engine.RunFrames(2);
		// The count is 1, not 2: activating a saw that is already rolling does not take another
		// loop-sound slot.
		Assert.Equal(1, Saw.NumberOfSawSounds);
		// As the entrance door does to every saw when the hero respawns.
		saw.Reset();
		// Reset gives the slot back at once, with no frame run in between.
		Assert.Equal(0, Saw.NumberOfSawSounds);
	}

	[Fact]
	public void SmasherDropsOnTheHeroAndKillsIt()
	{
		// Local z is the smasher's travel: turned so that up is its raised side.
		PlayLevel l = PlayLevel.Load(extras: lv => Trap("Smasher", new Vector3(0f, 1f, 0f), Quaternion.Euler(-90f, 0f, 0f), go =>
		{
			GameObject model = World.Child(go, "Model");
			// The model and its body collider are offset along local z. With the -90 degree turn
			// about x, that offset points up, so the smasher starts raised above the hero.
			model.transform.localPosition = new Vector3(0f, 0f, 1f);
			BoxCollider body = model.AddComponent<BoxCollider>();
			body.center = new Vector3(0f, 0f, 1f);
			body.size = Vector3.one * 0.5f;
			// The tip is tagged Smasher and is slightly larger than the body (0.6 against 0.5).
			World.Child(model, "SmashTip", "Smasher", typeof(MeshRenderer), typeof(BoxCollider)).GetComponent<BoxCollider>().size = Vector3.one * 0.6f;
			Smasher smasher = go.AddComponent<Smasher>();
			// With a three-second start delay, the hero is alive right after spawning and the drop
			// comes later within the 200-frame wait.
			World.Set(smasher, "timeToStartWorking", 3f);
			World.Set(smasher, "smashHitAudioClip", new[] { lv.Clip });
		}));
		Player hero = l.Spawn();
		Assert.False(hero.IsDead);
		Assert.True(Engine.RunUntil(() => hero.IsDead, 200));
		Assert.Equal(1, PlayerPrefs.GetInt("SmasherDeaths"));
		// Falling must still read true after the kill, so the smasher is still in its drop.
		Assert.True(GameObject.Find("Smasher").GetComponent<Smasher>().Falling);
	}

	/// A fan turned to blow up (at the floor) or down (overhead), its air column over the hero.
	internal static void Fan(PlayLevel lv, float y, bool pull)
	{
		// A height above 1 counts as overhead and gets the turned rotation; otherwise the fan is
		// unrotated.
		Quaternion turn = y > 1f ? Quaternion.Euler(90f, -90f, 90f) : Quaternion.identity;
		Trap("Fan", new Vector3(0f, y, 0f), turn, go =>
		{
			go.AddComponent<AudioSource>();
			CapsuleCollider column = go.AddComponent<CapsuleCollider>();
			column.isTrigger = true;
			// Direction 1 puts the capsule's length along the collider's local y axis.
			column.direction = 1;
			column.radius = 1f;
			column.height = 4f;
			// The capsule center is in local space, so the wanted world offset is rotated back by
			// the inverse turn. Worked: the floor fan at y = 0.2 has no turn, so the center is (0,
			// 2, 0) and the 4-unit column spans roughly y 0.2 to 4.2 over the hero.
			column.center = Quaternion.Inverse(turn) * new Vector3(0f, y > 1f ? -2f : 2f, 0f);
			World.Child(go, "FanParticles", null, typeof(ParticleEmitter), typeof(ParticleAnimator));
			World.Child(go, "Fan_Flat", null, typeof(MeshRenderer));
			// The blades are a small 0.4 trigger tagged Fan on the Model child; touching them is
			// what kills.
			BoxCollider blades = World.Child(go, "Model", "Fan", typeof(MeshRenderer), typeof(BoxCollider)).GetComponent<BoxCollider>();
			blades.isTrigger = true;
			blades.size = Vector3.one * 0.4f;
			Fan fan = go.AddComponent<Fan>();
			World.Set(fan, "fanForce", 20f);
			World.Set(fan, "pull", pull);
			// The same placeholder clip fills all three fan sound fields.
			foreach (string f in new[] { "fanLoopSound", "fanStartSound", "fanStopSound" }) World.Set(fan, f, lv.Clip);
		});
	}

	[Fact]
	public void FanBlowsTheHeroUpAndItsBladesKill()
	{
		// A fan under the floor's top blows the hero up its column; it hovers there alive.
		PlayLevel l = PlayLevel.Load(extras: lv => Fan(lv, 0.2f, false));
		Player hero = l.Spawn();
		Engine.RunSeconds(1.5f);
		// Rising above 2.5 within 1.5 seconds shows the hero went well up the column from its
		// standing height of about 1.
		Assert.True(hero.transform.position.y > 2.5f, "height " + hero.transform.position.y);
		Assert.False(hero.IsDead);

		// A fan overhead blowing down, set to pull, draws the hero up into its blades.
		l = PlayLevel.Load(extras: lv => Fan(lv, 3.5f, true));
		hero = DiesBy(l, "Fan", 200);
		// Dying above height 2 shows the hero was drawn up toward the blades at 3.5, not killed on
		// the floor.
		Assert.True(hero.transform.position.y > 2f);
	}

	[Fact]
	public void FanStoppedDuringItsStartClipStaysSilent()
	{
		// The global:: prefix is needed because this class's static method Fan hides the Fan type
		// by name inside the class.
		global::Fan.NumberOfFanSounds = 0;
		Player.CurrentArea = PlayerArea.Playroom;
		PlayLevel.Load(extras: lv =>
		{
			Fan(lv, 0.2f, false);
			// The start clip is replaced with a two-second one, so stopping at 0.5 seconds happens
			// while the start clip is still playing.
			World.Set(GameObject.Find("Fan").GetComponent<global::Fan>(), "fanStartSound", new AudioClip("start", 2f));
		});
		global::Fan fan = GameObject.Find("Fan").GetComponent<global::Fan>();
		Engine.RunSeconds(0.5f);
		Assert.Equal("start", fan.audio.LastPlayed);
		fan.Deactivate();
		Engine.RunSeconds(3f);
		Assert.False(fan.audio.isPlaying);
		// The sound counter must be back at zero after the stop, so no loop slot was left held.
		Assert.Equal(0, global::Fan.NumberOfFanSounds);
	}

	[Theory]
	[InlineData(3f, false, true)]
	// A light rock hits under the hero's maximum rock impact; an instant-kill rock kills anyway.
	[InlineData(1f, false, false)]
	[InlineData(1f, true, true)]
	public void FallingRockKillsByImpact(float mass, bool instant, bool dies)
	{
		PlayLevel l = PlayLevel.Load(extras: lv => Trap("Rock", new Vector3(0f, 3.5f, 0f), Quaternion.identity, go =>
		{
			// Mass is the only thing that differs between the two non-instant cases: 3 kills, 1
			// does not.
			go.AddComponent<Rigidbody>().mass = mass;
			go.AddComponent<SphereCollider>().radius = 0.3f;
			World.Child(go, "Model", null, typeof(MeshRenderer));
			Rock rock = go.AddComponent<Rock>();
			// The field name is used exactly as the Rock component declares it.
			World.Set(rock, "kilsInstantly", instant);
			World.Set(rock, "instantKillRockSounds", new[] { lv.Clip });
		}));
		Player hero = l.Spawn();
		Engine.RunSeconds(1.5f);
		Assert.Equal(dies, hero.IsDead);
		Assert.Equal(dies ? 1 : 0, PlayerPrefs.GetInt("RockDeaths"));
	}

	[Fact]
	public void CoilArcKillsTheHeroBetweenItsEnds()
	{
		PlayLevel l = PlayLevel.Load(extras: lv =>
		{
			// The end needs Point, DrawPoint and Model children; the start is given Point,
			// DrawPoint and an Arc line renderer.
			GameObject end = World.Make("CoilEnd");
			end.transform.position = new Vector3(2f, 1f, 0f);
			World.Child(end, "Point");
			World.Child(end, "DrawPoint");
			World.Child(end, "Model", null, typeof(MeshRenderer));
			Trap("CoilStart", new Vector3(-2f, 1f, 0f), Quaternion.identity, go =>
			{
				go.AddComponent<AudioSource>();
				World.Child(go, "Point");
				World.Child(go, "DrawPoint");
				World.Child(go, "Arc", null, typeof(LineRenderer));
				CoilStart coil = go.AddComponent<CoilStart>();
				World.Set(coil, "coilEnd", end);
				// With a one-second start delay, the arc is still off at 0.5 seconds. It must
				// switch on and kill within the next 60 frames.
				World.Set(coil, "timeToStartWorking", 1f);
			});
		});
		Player hero = l.Spawn();
		LineRenderer arc = GameObject.Find("CoilStart").GetComponentInChildren<LineRenderer>();
		Engine.RunSeconds(0.5f);
		Assert.False(arc.enabled);
		Assert.False(hero.IsDead);
		Assert.True(Engine.RunUntil(() => hero.IsDead, 60));
		Assert.True(arc.enabled);
		// A coil kill counts under VoltageDeaths, not under a name taken from the coil.
		Assert.Equal(1, PlayerPrefs.GetInt("VoltageDeaths"));
	}

	/// A barricade over the door, its model at the open depth 1.
	static void Gate(PlayLevel lv, bool canKill)
	{
		Trap("Barricade", new Vector3(0f, 1.6f, 0f), Quaternion.Euler(-90f, 0f, 0f), go =>
		{
			go.AddComponent<AudioSource>();
			// The outer collider sits 3 units along local z, which the -90 degree x turn points
			// upward.
			go.AddComponent<BoxCollider>().center = new Vector3(0f, 0f, 3f);
			GameObject model = World.Child(go, "Model", null, typeof(MeshRenderer));
			model.transform.localPosition = new Vector3(0f, 0f, 1f);
			GameObject tip = World.Child(model, "SmashTip", null, typeof(BoxCollider));
			tip.GetComponent<BoxCollider>().size = Vector3.one * 0.6f;
			// The tip carries its own Barricade component as well as the parent's.
			tip.AddComponent<Barricade>();
			Barricade gate = go.AddComponent<Barricade>();
			// CanKill is set as a property, unlike the sound clip, which goes through World.Set.
			gate.CanKill = canKill;
			World.Set(gate, "barricadeLoopSound", lv.Clip);
		});
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ClosingBarricadeKillsWhenItMay(bool canKill)
	{
		PlayLevel l = PlayLevel.Load(extras: lv => Gate(lv, canKill));
		Player hero = l.Spawn();
		Engine.RunSeconds(0.5f);
		// Opened once first, as a game button's press does: the opening ends with the tip's collider off.
		GameObject.Find("Barricade").SendMessage("Activate");
		Engine.RunSeconds(1f);
		Assert.False(hero.IsDead);
		// Closing comes after a full second open, so the hero stands under the closing tip.
		GameObject.Find("Barricade").SendMessage("Deactivate");
		Engine.RunSeconds(1f);
		Assert.Equal(canKill, hero.IsDead);
		// A barricade kill counts under SmasherDeaths.
		Assert.Equal(canKill ? 1 : 0, PlayerPrefs.GetInt("SmasherDeaths"));
	}

	[Fact]
	public void BarricadeTurnedBackMidwayGivesBackItsLoopSoundSlot()
	{
		Barricade.NumberOfBarricadeSounds = 0;
		Player.CurrentArea = PlayerArea.Playroom;
		PlayLevel.Load(extras: lv => Gate(lv, false));
		GameObject gate = GameObject.Find("Barricade");
		// Closing is reversed after only 0.2 seconds, while the barricade is still moving.
		gate.SendMessage("Deactivate");
		Engine.RunSeconds(0.2f);
		gate.SendMessage("Activate");
		Engine.RunSeconds(1f);
		// After a second the turned-back run has ended, and its loop-sound slot must have been
		// released.
		Assert.Equal(0, Barricade.NumberOfBarricadeSounds);
	}

	[Fact]
	public void JumperLaunchesTheHero()
	{
		PlayLevel l = PlayLevel.Load(extras: lv => Trap("Jumper", new Vector3(0f, 0.6f, 0f), Quaternion.identity, go =>
		{
			// The pad is a flat trigger tagged Jumper, level with the floor's top.
			BoxCollider pad = World.Child(go, "Model", "Jumper", typeof(MeshRenderer), typeof(BoxCollider)).GetComponent<BoxCollider>();
			pad.isTrigger = true;
			pad.size = new Vector3(1f, 0.2f, 1f);
			World.Set(go.AddComponent<Jumper>(), "jumperSound", lv.Clip);
		}));
		Player hero = l.Spawn();
		Assert.True(Engine.RunUntil(() => hero.transform.position.y > 1.7f, 120));
		// Upward velocity, checked once past 1.7, shows the hero is still rising from the launch
		// and was not just bounced.
		Assert.True(hero.rigidbody.velocity.y > 0f);
		// Landing after the launch neither kills nor stuns.
		Engine.RunSeconds(2f);
		Assert.False(hero.IsDead);
		Assert.True(hero.CanBeControlled);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LongFallStunsOrKills(bool stun)
	{
		// Spawning from a door at height 8 gives a fall long enough to trigger the fall outcome.
		PlayLevel l = PlayLevel.Load(doorHeight: 8f);
		// The setting goes on the level's prototype after loading but before the spawn, so the
		// spawned hero uses it.
		World.Set(l.Prototype, "stunInsteadOfKill", stun);
		Player hero = l.Spawn();
		Assert.True(Engine.RunUntil(() => hero.IsDead || hero.IsStunned, 120));
		Assert.Equal(!stun, hero.IsDead);
		Assert.Equal(stun ? 0 : 1, PlayerPrefs.GetInt("FallingDeaths"));
		if (stun)
		{
			Assert.False(hero.CanBeControlled);
			// While stunned, every position and rotation axis of the rigidbody is frozen.
			Assert.Equal(RigidbodyConstraints.FreezeAll, hero.rigidbody.constraints);
			// After 1.1 seconds the stun has ended and control is back.
			Engine.RunSeconds(1.1f);
			Assert.True(hero.CanBeControlled);
			Assert.False(hero.IsStunned);
		}
	}
}
