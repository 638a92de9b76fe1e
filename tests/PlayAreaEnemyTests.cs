using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// Small level builder for the play tests of this area: a level scene ("Level001" of data/levels.txt)
/// with a camera, audio manager, ads manager, the level list, an entrance door that spawns a
/// placeholder hero, and floors tagged Wall.
public static class Play2Kit
{
	public const string Level = "Level001";

	/// Loads the level scene: the common objects, then what the test builds. Ends one frame after
	/// the load, before any Start ran.
	public static void Load(Action build, string level = Level)
	{
		World.Fresh();
		GA.API.Design.Events.Clear();
		Player.CurrentArea = PlayerArea.Playroom;
		Enemy.NumberOfEnemyDeathSounds = 0;
		Engine.RegisterScene(level, () => { Common(); build(); });
		Application.LoadLevel(level);
		Engine.RunFrames(1);
	}

	public static void Common()
	{
		GameObject cam = World.Make("Main Camera", "MainCamera", typeof(Camera));
		cam.GetComponent<Camera>().orthographic = true;
		cam.transform.position = new Vector3(0f, 0f, -10f);
		World.Make("Audio", null, typeof(AudioManager));
		World.Make("Ads", null, typeof(AdsChartboostManager));

		// The level list holder; as in cutscene scenes, without the in-level menus (level set-up is
		// another area's job).
		GameObject gm = new GameObject("GameManager");
		gm.SetActive(false);
		GameManager manager = gm.AddComponent<GameManager>();
		World.Set(manager, "levels", World.Data("levels.txt"));
		World.Set(manager, "isCutscene", true);
		GameObject plane = World.Make("TransitionTexture", "TransitionTexture", typeof(MeshRenderer), typeof(BoxCollider));
		plane.transform.parent = gm.transform;
		plane.transform.position = new Vector3(0f, 0f, -5f);
		GameObject rig = World.Make("TiltRig");
		rig.transform.parent = gm.transform;
		GameObject tilt = new GameObject("Tilt");
		tilt.SetActive(false);
		World.Set(tilt.AddComponent<CameraTiltController>(), "mainCamera", cam.GetComponent<Camera>());
		tilt.transform.parent = rig.transform;
		tilt.SetActive(true);
		gm.SetActive(true);
	}

	public static GameObject Box(string name, string tag, Vector3 pos, Vector3 scale, bool trigger = false)
	{
		GameObject b = World.Make(name, tag, typeof(BoxCollider), typeof(MeshRenderer));
		b.transform.position = pos;
		b.transform.localScale = scale;
		b.GetComponent<BoxCollider>().isTrigger = trigger;
		return b;
	}

	/// A floor whose top is at y, from x0 to x1, on the Wall layer.
	public static GameObject Floor(float x0, float x1, float y)
	{
		GameObject f = Box("Wall", "Wall", new Vector3((x0 + x1) / 2f, y - 0.5f, 0f), new Vector3(x1 - x0, 1f, 1f));
		f.layer = LayerMask.NameToLayer("Wall");
		return f;
	}

	/// The hero prefab: capsule body 1 unit tall around its origin, model with its animation,
	/// speech bubble, head anchor, one placeholder clip for every sound.
	public static GameObject HeroPrefab()
	{
		GameObject p = new GameObject("Hero");
		p.SetActive(false);
		p.tag = "Player";
		p.AddComponent<Rigidbody>();
		CapsuleCollider cap = p.AddComponent<CapsuleCollider>();
		cap.radius = 0.3f;
		cap.height = 1f;
		GameObject model = World.Make("Model", null, typeof(Animation), typeof(MeshRenderer));
		model.transform.parent = p.transform;
		GameObject bubble = World.Make("SpeechBubble", null, typeof(MeshRenderer));
		bubble.transform.parent = p.transform;
		World.Make("Text", null, typeof(TextMesh)).transform.parent = bubble.transform;
		GameObject head = World.Make("HeadRef");
		head.transform.parent = p.transform;
		head.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		Player player = p.AddComponent<Player>();
		World.Set(player, "speechBubble", bubble);
		World.Set(player, "headTranformReference", head.transform);
		World.Set(player, "pumpkinHeadPrefab", World.Prefab("Pumpkin", null, null, typeof(MeshRenderer)));
		foreach (FieldInfo f in typeof(Player).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
		{
			if (f.FieldType == typeof(AudioClip)) f.SetValue(player, new AudioClip(f.Name, 0.3f));
			if (f.FieldType == typeof(AudioClip[])) f.SetValue(player, new[] { new AudioClip(f.Name, 0.3f) });
		}
		Engine.MakePrefab(p);
		p.SetActive(true);
		return p;
	}

	/// An entrance door; the hero appears 0.15 below it (door turned -90 about x, as the hero
	/// then stands upright).
	public static DoorEntrance Door(Vector3 pos, GameObject hero, bool primary = true, PlayerArea area = PlayerArea.Playroom)
	{
		return World.Build("DoorEntrance", null, d => {
			d.transform.position = pos;
			d.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
			World.Make("DoorModel", null, typeof(Animation), typeof(SkinnedMeshRenderer)).transform.parent = d.transform;
			World.Set(d.AddComponent<DoorEntrance>(), "playerGameObjectToSpawn", hero, "isPrimary", primary, "areaToAssignPlayer", area);
		}).GetComponent<DoorEntrance>();
	}

	/// Time from the level's first frame until the door hands the hero control (1 + 0.15 + 1.3 s).
	public const float DoorTime = 2.6f;

	public static Player Hero()
	{
		return (Player)UnityEngine.Object.FindObjectOfType(typeof(Player));
	}

	public static Enemy MakeEnemy(EnemyType type, Vector3 pos, float speed = 1f, int respawns = 1)
	{
		return World.Build("Enemy", "Enemy", e => {
			e.transform.position = pos;
			e.AddComponent<Rigidbody>().useGravity = type == EnemyType.GravityBased;
			CapsuleCollider cap = e.AddComponent<CapsuleCollider>();
			// The body floats 0.3 above the feet, so it clears the corner when the enemy rolls.
			cap.radius = 0.25f;
			cap.height = 0.6f;
			cap.center = new Vector3(0f, 0.55f, 0f);
			World.Make("Model", null, typeof(Animation), typeof(MeshRenderer)).transform.parent = e.transform;
			World.Set(e.AddComponent<Enemy>(), "enemyType", type, "speed", speed, "numberOfRespawns", respawns);
		}).GetComponent<Enemy>();
	}

	/// A static trigger tagged Smasher: the hazard that kills whatever enters it.
	public static GameObject Crusher(Vector3 pos)
	{
		return Box("Crush", "Smasher", pos, new Vector3(1f, 1f, 1f), true);
	}
}

public class PlayAreaEnemyTests
{
	static Enemy Walker(EnemyType type)
	{
		Enemy enemy = null;
		// The enemy starts near the right edge of a 2-wide platform; the hero's floor lies below
		// and to the right.
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-1f, 1f, 0f);
			Play2Kit.Floor(4f, 8f, -4f);
			Play2Kit.Door(new Vector3(6f, -3f, 0f), Play2Kit.HeroPrefab());
			enemy = Play2Kit.MakeEnemy(type, new Vector3(0.4f, 0.05f, 0f));
		});
		return enemy;
	}

	[Fact]
	public void PatrolEnemyStartsWithTheDoorAndTurnsBackAtTheLedge()
	{
		Enemy enemy = Walker(EnemyType.Patrol);
		Engine.RunSeconds(Play2Kit.DoorTime - 0.3f);
		Assert.InRange(enemy.transform.position.x, 0.35f, 0.45f);

		float maxX = float.MinValue;
		bool turned = false;
		for (int i = 0; i < 240; i++)
		{
			Engine.RunFrames(1);
			maxX = Mathf.Max(maxX, enemy.transform.position.x);
			turned |= enemy.transform.right.x < -0.9f;
		}
		Assert.True(turned);
		Assert.InRange(maxX, 0.8f, 1.1f);
		Assert.True(enemy.transform.position.x < maxX - 0.5f);
		Assert.Equal(0f, enemy.transform.position.y, 1);
	}

	[Theory]
	[InlineData(EnemyType.Patrol360)]
	[InlineData(EnemyType.Follow)]
	public void EnemiesThatClimbRollDownTheEdgeTowardTheHero(EnemyType type)
	{
		Enemy enemy = Walker(type);
		Assert.True(Engine.RunUntil(() => enemy.transform.up.x > 0.9f, 60 * 6));
		// Now it walks down the right face of the platform.
		float y = enemy.transform.position.y;
		Engine.RunSeconds(0.6f);
		Assert.True(enemy.transform.position.y < y - 0.2f);
		Assert.InRange(enemy.transform.position.x, 0.7f, 1.3f);
	}

	[Fact]
	public void StationaryEnemyStaysAndGravityEnemyTurnsAndFallsWithGravity()
	{
		Enemy still = null, faller = null;
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-2f, 2f, 0f);
			Play2Kit.Floor(4f, 8f, -4f);
			Play2Kit.Door(new Vector3(6f, -3f, 0f), Play2Kit.HeroPrefab());
			still = Play2Kit.MakeEnemy(EnemyType.Stationary, new Vector3(-1f, 0.05f, 0f));
			faller = Play2Kit.MakeEnemy(EnemyType.GravityBased, new Vector3(1f, 0.05f, 0f));
		});
		Engine.RunSeconds(Play2Kit.DoorTime);
		Vector3 stillAt = still.transform.position;
		Physics.gravity = new Vector3(9.81f, 0f, 0f);
		Engine.RunSeconds(1f);
		Assert.Equal(stillAt, still.transform.position);
		Assert.Equal(90f, faller.transform.eulerAngles.z, 0);
		Assert.True(faller.transform.position.x > 3f);
	}

	[Fact]
	public void EnemyContactKillsTheHero()
	{
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Door(new Vector3(0f, 2f, 0f), Play2Kit.HeroPrefab());
			Play2Kit.MakeEnemy(EnemyType.Stationary, new Vector3(0f, 0.05f, 0f));
		});
		Engine.RunSeconds(Play2Kit.DoorTime);
		Player hero = Play2Kit.Hero();
		Assert.True(Engine.RunUntil(() => hero.IsDead, 120));
		Assert.Equal(1, PlayerPrefs.GetInt("EnemyDeaths", 0));
	}

	[Fact]
	public void EnemyKilledByAHazardCountsAndRespawnsUpToItsLimit()
	{
		Enemy enemy = null;
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 3f, 0f);
			Play2Kit.Floor(4f, 8f, -4f);
			Play2Kit.Door(new Vector3(6f, -3f, 0f), Play2Kit.HeroPrefab());
			enemy = Play2Kit.MakeEnemy(EnemyType.Patrol, new Vector3(-2f, 0.05f, 0f), 1f, 1);
			Play2Kit.Crusher(new Vector3(0f, 0.5f, 0f));
		});
		Renderer look = enemy.GetComponentInChildren<Renderer>();
		Assert.True(Engine.RunUntil(() => enemy.IsDead, 60 * 6));
		Assert.Equal(1, PlayerPrefs.GetInt("DeadEnemies", 0));
		Engine.RunFrames(2);
		Assert.False(look.enabled);

		// Back home after the respawn time, then it walks into the crusher again: no more respawns.
		Assert.True(Engine.RunUntil(() => !enemy.IsDead, 60 * 5));
		Assert.Equal(-2f, enemy.transform.position.x, 0);
		Assert.True(Engine.RunUntil(() => enemy.IsDead, 60 * 6));
		Assert.Equal(2, PlayerPrefs.GetInt("DeadEnemies", 0));
		Engine.RunSeconds(8f);
		Assert.True(enemy.IsDead);
		Assert.Equal(2, PlayerPrefs.GetInt("DeadEnemies", 0));
		Assert.False(look.enabled);
	}

	[Fact]
	public void BossHidesUntilTheDoorShowsItAndPlaysItsDeath()
	{
		FinalBoss boss = null;
		Play2Kit.Load(() =>
		{
			Play2Kit.Floor(-3f, 8f, 0f);
			GameObject b = new GameObject("Boss");
			b.SetActive(false);
			b.tag = "Enemy";
			b.transform.position = new Vector3(-2f, 0.05f, 0f);
			b.AddComponent<Rigidbody>().useGravity = false;
			b.AddComponent<CapsuleCollider>();
			GameObject model = World.Make("Model", null, typeof(Animation), typeof(SkinnedMeshRenderer));
			model.transform.parent = b.transform;
			model.GetComponent<Animation>().AddClip("Encounter4_Entrance_1", 2f);
			model.GetComponent<Animation>().AddClip("Hurt", 1.5f);
			Enemy e = b.AddComponent<Enemy>();
			World.Set(e, "enemyType", EnemyType.Stationary);
			World.Set(e, "growlSounds", new[] { new AudioClip("growl", 1f) });
			boss = b.AddComponent<FinalBoss>();
			boss.animationString = "Encounter4_Entrance_1";
			World.Set(boss, "stompAudioClip", new[] { new AudioClip("stomp", 0.5f) });
			b.SetActive(true);
			DoorEntrance door = Play2Kit.Door(new Vector3(4f, 1f, 0f), Play2Kit.HeroPrefab());
			World.Set(door, "finalBoss", boss);
		}, "Level020");
		SkinnedMeshRenderer look = boss.GetComponentInChildren<SkinnedMeshRenderer>();
		Animation anim = boss.GetComponentInChildren<Animation>();
		Engine.RunSeconds(2f);
		Assert.False(look.enabled);
		Assert.False(Play2Kit.Hero().CanBeControlled);

		// The door shows the boss, runs its entrance, and only then hands over control.
		Assert.True(Engine.RunUntil(() => boss.AlreadyShown, 60));
		Assert.True(look.enabled);
		Assert.True(anim.IsPlaying("Encounter4_Entrance_1"));
		Assert.False(Play2Kit.Hero().CanBeControlled);
		Assert.True(Engine.RunUntil(() => Play2Kit.Hero().CanBeControlled, 60 * 3));

		UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements(null);
		GameCenterSingleton.Instance.Initialize();
		Play2Kit.Crusher(boss.transform.position);
		Engine.RunFrames(2);
		Assert.True(anim.IsPlaying("Hurt"));
		Assert.False(boss.GetComponent<CapsuleCollider>().enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("DeadEnemies", 0));
		Engine.RunSeconds(1.6f);
		Assert.False(look.enabled);
		Assert.Contains(Social.ReportedProgress.Keys, k => k.EndsWith("rollingStone"));
	}
}
