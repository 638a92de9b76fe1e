/*
 * Tests that game buttons drive what they are linked to: a hero landing on a press-once button
 * opens a barricade, a table checks the Activate/Deactivate messages each button type sends when a
 * rock or an enemy presses it, and a toggle button starts and stops a smasher, saw, fan and coil
 * together. Each builder makes an inactive GameObject, adds its children and components, sets
 * their fields, and only then activates it, so the components start up with everything in place.
 * The tests press a button by teleporting a body onto it and release it by teleporting the body
 * away.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Records the Activate / Deactivate messages a game button sends (A / D).
public class Play2Receiver : MonoBehaviour
{
	public string Got = "";
	void Activate() { Got += "A"; }
	void Deactivate() { Got += "D"; }
}

public class PlayAreaButtonTests
{
	static GameButton Button(Vector3 pos, ButtonType type, params GameObject[] targets)
	{
		GameObject b = new GameObject("GameButton");
		// Built inactive so that GameButton starts only at the SetActive(true) below, after its
		// type, timer, targets, prefabs and clips are set.
		b.SetActive(false);
		b.transform.position = pos;
		b.AddComponent<BoxCollider>().isTrigger = true;
		b.AddComponent<AudioSource>();
		GameObject model = World.Make("Model", null, typeof(MeshRenderer));
		model.transform.parent = b.transform;
		model.transform.localPosition = Vector3.zero;
		GameButton button = b.AddComponent<GameButton>();
		World.Set(button, "buttonType", type);
		// A 0.4 s timer is shorter than the theory's 0.6 s steps, so a timer button sends its
		// Deactivate within the same step as its Activate.
		World.Set(button, "pressTimer", 0.4f);
		World.Set(button, "objectsToActivate", targets);
		World.Set(button, "buttonKnobPrefab", World.Prefab("Knob", null, null, typeof(MeshRenderer)));
		World.Set(button, "timerPrefab", World.Prefab("Timer", null, null, typeof(MeshRenderer)));
		foreach (string clip in new[] { "buttonPressedSound", "buttonReleasedSound", "buttonTimerSound", "objectActivatedSound" })
			World.Set(button, clip, new AudioClip(clip, 0.2f));
		b.SetActive(true);
		return button;
	}

	static Barricade MakeBarricade(Vector3 pos)
	{
		GameObject g = Play2Kit.Box("Barricade", "Barricade", pos, Vector3.one);
		g.AddComponent<AudioSource>();
		GameObject model = World.Child(g, "Model", null, typeof(MeshRenderer));
		World.Child(model, "SmashTip", null, typeof(BoxCollider));
		Barricade barricade = g.AddComponent<Barricade>();
		World.Set(barricade, "barricadeLoopSound", new AudioClip("gate", 0.5f));
		return barricade;
	}

	[Fact]
	public void HeroOnAPressOnceButtonOpensTheBarricade()
	{
		Barricade gate = null;
		GameButton button = null;
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(0f, 3f, 0f), Play2Kit.HeroPrefab());
			gate = MakeBarricade(new Vector3(2f, 1f, 0f));
			// The hero appears 0.15 below the door at y = 3, falls onto this button at y = 0.1,
			// and the press opens the barricade to its right.
			button = Button(new Vector3(0f, 0.1f, 0f), ButtonType.PressOnce, gate.gameObject);
		});
		Transform model = gate.transform.Find("Model");
		// Read before the hero can reach the button, the barricade must still be closed.
		Engine.RunSeconds(Play2Kit.DoorTime);
		Assert.True(gate.collider.enabled);
		Assert.Equal(0f, model.localPosition.z, 2);

		Assert.True(Engine.RunUntil(() => !gate.collider.enabled, 90));
		// The knob prefab is instantiated as "Knob(Clone)" once the button is pressed.
		Assert.NotNull(GameObject.Find("Knob(Clone)"));
		Engine.RunSeconds(0.6f);
		// 0.6 s after opening, the barricade model has slid to z = 1 and its SmashTip collider is
		// off, while the button model is pushed in to z = -0.8.
		Assert.Equal(1f, model.localPosition.z, 2);
		Assert.False(model.Find("SmashTip").collider.enabled);
		Assert.Equal(-0.8f, button.transform.Find("Model").localPosition.z, 2);
	}

	/// <summary>
	/// Each entry is target.Got after steps 0 to 3, and Got keeps growing across steps. Steps 0 and
	/// 2 press, steps 1 and 3 release. PressConstant answers every press with A and every release
	/// with D. PressOnce sends only its first A. PressTimer sends AD on each press. PressToggle
	/// alternates A and D on presses only. An enemy that may not press buttons leaves Got empty.
	/// </summary>
	[Theory]
	[InlineData(ButtonType.PressConstant, true, "A|AD|ADA|ADAD")]
	[InlineData(ButtonType.PressOnce, true, "A|A|A|A")]
	[InlineData(ButtonType.PressTimer, true, "AD|AD|ADAD|ADAD")]
	[InlineData(ButtonType.PressToggle, true, "A|A|AD|AD")]
	[InlineData(ButtonType.PressToggle, false, "|||")]
	public void ButtonTypesAnswerPressesByARockOrAnEnemy(ButtonType type, bool rock, string expected)
	{
		Play2Receiver target = null;
		GameObject presser = null;
		Play2Kit.Load(() =>
		{
			target = World.Make("Target", null, typeof(Play2Receiver)).GetComponent<Play2Receiver>();
			Button(new Vector3(0f, 0f, 0f), type, target.gameObject);
			if (rock)
			{
				presser = MakeRock(new Vector3(5f, 0f, 0f));
			}
			else
			{
				// An enemy that may not press buttons.
				presser = Play2Kit.MakeEnemy(EnemyType.Stationary, Vector3.zero).gameObject;
				World.Set(presser.GetComponent<Enemy>(), "canActivateButtons", false);
				// Kinematic, so only the test's teleports move it.
				presser.rigidbody.isKinematic = true;
			}
			// Both pressers start off the button at x = 5.
			presser.transform.position = new Vector3(5f, 0f, 0f);
		});
		Engine.RunFrames(2);
		// Within two frames the button sends one Deactivate to its targets. Got is then cleared so
		// that the table's strings start empty.
		Assert.Equal("D", target.Got);
		target.Got = "";

		var seen = new List<string>();
		for (int step = 0; step < 4; step++)
		{
			// Even steps put the presser on the button at x = 0, odd steps move it off to x = 5.
			presser.transform.position = new Vector3(step % 2 == 0 ? 0f : 5f, 0f, 0f);
			Engine.RunSeconds(0.6f);
			seen.Add(target.Got);
		}
		Assert.Equal(expected, string.Join("|", seen));
	}

	static GameObject MakeRock(Vector3 pos)
	{
		return World.Build("Rock", null, r => {
			r.transform.position = pos;
			World.Make("RockModel", null, typeof(MeshRenderer)).transform.parent = r.transform;
			r.AddComponent<Rigidbody>();
			r.AddComponent<SphereCollider>();
			r.AddComponent<Rock>();
		});
	}

	static Smasher MakeSmasher(Vector3 pos)
	{
		return World.Build("Smasher", null, s => {
			s.transform.position = pos;
			GameObject model = World.Child(s, "Model", null, typeof(BoxCollider), typeof(MeshRenderer));
			World.Child(model, "SmashTip", null, typeof(BoxCollider));
			World.Set(s.AddComponent<Smasher>(), "smashHitAudioClip", new[] { new AudioClip("smash", 0.3f) });
		}).GetComponent<Smasher>();
	}

	static Saw MakeSaw(Vector3 pos)
	{
		// The dispenser fires down at the wall tile below it.
		GameObject tile = Play2Kit.Floor(pos.x - 0.5f, pos.x + 0.5f, 0f);
		return World.Build("Saw", null, s => {
			s.transform.position = pos;
			s.AddComponent<AudioSource>();
			World.Set(s.AddComponent<Saw>(), "speed", 2f, "sawChargeSound", new AudioClip("charge", 0.3f), "sawLoopSound", new AudioClip("loop", 0.3f));
		}).GetComponent<Saw>();
	}

	static Fan MakeFan(Vector3 pos)
	{
		return World.Build("Fan", null, f => {
			f.transform.position = pos;
			f.AddComponent<CapsuleCollider>().isTrigger = true;
			f.AddComponent<AudioSource>();
			World.Child(f, "FanParticles", null, typeof(ParticleEmitter), typeof(ParticleAnimator));
			World.Child(f, "Model", null, typeof(MeshRenderer));
			World.Child(f, "Fan_Flat", null, typeof(MeshRenderer));
			Fan fan = f.AddComponent<Fan>();
			foreach (string clip in new[] { "fanLoopSound", "fanStartSound", "fanStopSound" })
				World.Set(fan, clip, new AudioClip(clip, 0.3f));
		}).GetComponent<Fan>();
	}

	static CoilStart MakeCoil(Vector3 pos)
	{
		// The coil's end point sits 3 units to the right of the start.
		GameObject end = World.Make("CoilEnd");
		end.transform.position = pos + new Vector3(3f, 0f, 0f);
		World.Child(end, "Point");
		World.Child(end, "DrawPoint");
		return World.Build("Coil", null, c => {
			c.transform.position = pos;
			c.AddComponent<AudioSource>().clip = new AudioClip("buzz", 0.5f);
			World.Child(c, "Point");
			World.Child(c, "DrawPoint");
			World.Child(c, "Arc", null, typeof(LineRenderer));
			World.Set(c.AddComponent<CoilStart>(), "coilEnd", end);
		}).GetComponent<CoilStart>();
	}

	[Fact]
	public void ToggleButtonStartsAndStopsSmasherSawFanAndCoil()
	{
		Smasher smasher = null;
		Saw saw = null;
		Fan fan = null;
		CoilStart coil = null;
		GameObject rock = null;
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(0f, 3f, 0f), Play2Kit.HeroPrefab());
			// The four targets are placed far from the hero's floor and from the button at x = 20,
			// so they touch neither.
			smasher = MakeSmasher(new Vector3(-10f, 5f, 0f));
			saw = MakeSaw(new Vector3(10f, 3f, 0f));
			fan = MakeFan(new Vector3(-10f, -5f, 0f));
			coil = MakeCoil(new Vector3(10f, -5f, 0f));
			Button(new Vector3(20f, 0.1f, 0f), ButtonType.PressToggle, smasher.gameObject, saw.gameObject, fan.gameObject, coil.gameObject);
			// This floor holds the rock at x = 25, off the button, until the test moves it.
			Play2Kit.Floor(18f, 27f, 0f);
			rock = MakeRock(new Vector3(25f, 0.5f, 0f));
		});
		Transform hammer = smasher.transform.Find("Model");
		LineRenderer arc = coil.GetComponentInChildren<LineRenderer>();
		ParticleEmitter air = fan.transform.Find("FanParticles").GetComponent<ParticleEmitter>();
		// The door starts every saw and coil, then releases the buttons: all stay off.
		Engine.RunSeconds(Play2Kit.DoorTime + 1f);
		Vector3 parked = saw.transform.position;
		// The saw has moved from y = 3 down to 2.25 and stays parked there.
		Assert.Equal(new Vector3(10f, 2.25f, 0f), parked);
		Engine.RunSeconds(2f);
		Assert.Equal(1f, hammer.localPosition.z, 2);
		Assert.Equal(parked, saw.transform.position);
		Assert.False(fan.Activated);
		Assert.False(air.emit);
		Assert.False(arc.enabled);

		// First press: everything starts.
		Assert.False(rock.rigidbody.isKinematic);
		// Teleporting the rock onto the button at x = 20 is the first press.
		rock.transform.position = new Vector3(20f, 0.5f, 0f);
		Assert.True(Engine.RunUntil(() => arc.enabled, 30));
		Assert.True(fan.Activated);
		Assert.True(air.emit);
		Assert.True(Engine.RunUntil(() => hammer.localPosition.z < 0.01f, 60));
		// The running saw has travelled below y = 1.5.
		Assert.True(saw.transform.position.y < 1.5f);

		// Second press: everything stops; the saw ends its run and parks.
		rock.transform.position = new Vector3(25f, 0.5f, 0f);
		Engine.RunSeconds(0.5f);
		rock.transform.position = new Vector3(20f, 0.5f, 0f);
		Engine.RunSeconds(2f);
		Assert.False(arc.enabled);
		Assert.False(fan.Activated);
		Assert.False(air.emit);
		Assert.Equal(1f, hammer.localPosition.z, 2);
		// The stopped saw must hold this position for the next 3 s.
		Vector3 stopped = saw.transform.position;
		Engine.RunSeconds(3f);
		Assert.Equal(1f, hammer.localPosition.z, 2);
		Assert.Equal(stopped, saw.transform.position);
		Assert.False(arc.enabled);
	}
}
