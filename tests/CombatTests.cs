/*
 * Checks combat frame by frame: bosses built from templates written in code, with their rockets,
 * combos, copter sweeps and grenades; the rider's suit, hat and weapons; motorcycle damage and
 * death; rockets mounted on riders; and the sound and weapon tables. Moto, A and T build a
 * motorcycle with a rider, a boss stage and a boss. Watch finds and renames every new object of
 * one name over a stretch of time. Random.InitState fixes the seed wherever combo sizes or weaving
 * depend on chance. Tests that swap in their own CSV table load the real one again at the end,
 * because the tables stay loaded between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CombatTests : EngineTest
{
	/// <summary>
	/// One frame at 60 frames per second.
	/// </summary>
	const float F = 1f / 60f;

	/// <summary>
	/// Waits out the four-second splash, so Time.time is well past zero afterwards; timing tests
	/// subtract a start time taken after this call.
	/// </summary>
	static void StartApp()
	{
		Program.Start("android_xiaomi");
		RunUntil(() => SceneManager.GetActiveScene().name == "GameScene");
	}

	/// <summary>
	/// Adds the chosen motorcycle script to the moto01 prefab and seats a skin01 rider on it.
	/// </summary>
	static T Moto<T>(Vector3 at) where T : Motorcycle
	{
		var m = YHUtils.Instantiate("Entities/Motorcycle/moto01").AddComponent<T>();
		m.transform.position = at;
		m.player = Player.Create(m.transform, "skin01");
		return m;
	}

	/// <summary>
	/// Every stage keeps 20 units ahead of its target, drops a rocket every 30 units and deals 10
	/// per hit; only the effect, combo size range, cooldown and gap between combo shots differ.
	/// </summary>
	static BossAttributeTemplate A(string fx, int min = 1, int max = 1, float cd = 1.5f, float comb = 0.2f) => new BossAttributeTemplate
	{ keepDistance = 20, generateRocketInterval = 30, triggerEffect = fx, attackMinComb = min, attackMaxComb = max, attackCD = cd, attackCombInterval = comb, ATK = 10 };

	static BossTemplate T(BossType type, int hp, params BossAttributeTemplate[] stages)
	{
		// halfRoadWidth 4 makes a new boss start at x = -4, and only the copter drives 6 units up.
		var t = new BossTemplate { type = type, prefabPath = "Entities/Boss/" + type, maxHP = hp, halfRoadWidth = 4, driveHeight = type == BossType.copter ? 6 : 0 };
		t.attributeList.AddRange(stages);
		return t;
	}

	// Times and places of the objects so named that appear in the next seconds.
	static List<(float time, Vector3 at)> Watch(float seconds, string name, Action each = null)
	{
		var seen = new List<(float, Vector3)>();
		RunUntil(() =>
		{
			each?.Invoke();
			// Renaming each match to "seen" makes the next Find return the next unseen object, so
			// the loop ends once none is left this frame.
			for (GameObject g; g = GameObject.Find(name);) { g.name = "seen"; seen.Add((Time.time, g.transform.position)); }
			// Returning false keeps the run going for the whole period instead of stopping at the
			// first match.
			return false;
		}, seconds);
		return seen;
	}

	/// <summary>
	/// A bare object at the boss's attack target, so a hit can be scored without a rocket's flight.
	/// </summary>
	static Transform Warhead(Boss boss) => new GameObject("warhead") { transform = { position = boss.attackTarget.position } }.transform;

	[Theory]
	[InlineData(BossType.car, typeof(BossCar))]
	[InlineData(BossType.copter, typeof(BossCopter))]
	[InlineData(BossType.beast, typeof(BossBeast))]
	public void BossFollowsDropsRocketsAndBreaksUpAfterItsHits(BossType type, Type script)
	{
		StartApp();
		Random.InitState(2);
		var moto = Moto<MotorcycleHost>(Vector3.zero);
		moto.GetComponent<Rigidbody>().velocity = Vector3.forward * 10;
		// Two HP across two stages. The first stage has a 99 s cooldown, and the first shot comes
		// one cooldown after Play, so the first stage never attacks during the ten watched
		// seconds.
		Boss boss = Boss.Create(T(type, 2, A("boss_stage01", cd: 99), A("boss_stage02")));
		Assert.IsType(script, boss);
		Assert.Equal(new Vector3(-4, type == BossType.copter ? 6 : 0, 20), boss.transform.position);
		Assert.NotNull(boss.transform.Find("boss_stage01"));
		float maxX = -9;
		boss.target = moto.transform;
		boss.Play();
		// With the motorcycle at 10 units per second for 10 s, rockets appear at z = 30, 60, 90
		// and so on, each at x = +2 or -2. A maxX above 3 shows the boss has weaved from -4 across
		// to the far side.
		var rockets = Watch(10, "rocket", () => maxX = Mathf.Max(maxX, boss.transform.position.x)).Select(s => s.at).ToList();
		Assert.Equal(Enumerable.Range(1, rockets.Count).Select(i => 30f * i), rockets.Select(r => r.z));
		Assert.All(rockets, r => Assert.Equal(2, Mathf.Abs(r.x)));
		Assert.True(rockets.Exists(r => r.x < 0) && maxX > 3);
		Assert.InRange(boss.transform.position.z - moto.transform.position.z, 19, 21);

		var meshes = boss.GetComponentsInChildren<MeshRenderer>();
		bool dead = false;
		boss.onDeath += () => dead = true;
		Rocket rocket = YHUtils.Instantiate("Entities/Boss/rocket").GetComponent<Rocket>().AppendToPlayer(moto.player);
		// Gives the rocket time to mount on the rider before its warhead is read.
		EngineLoop.Run(0.2f);
		Transform warhead = rocket.warHead;
		float t0 = Time.time;
		boss.BeAttacked(warhead, moto);
		Assert.Contains("[YH] taptic impact Medium", log);
		RunUntil(() => boss.HP < 2, 3);
		// The mounted rocket's hit takes about one second to land, after which the warhead is
		// gone.
		Assert.InRange(Time.time - t0, 1, 1.1f);
		Assert.False(warhead);
		Assert.Same(boss.template.attributeList[1], boss.attribute);
		Assert.Null(boss.transform.Find("boss_stage01"));
		Assert.NotNull(boss.transform.Find("boss_stage02"));
		// At this point sound 1029 is playing for the copter only.
		Assert.Equal(type == BossType.copter, (bool)SampleSound2D.QueryEffect("1029"));
		boss.BeAttacked(Warhead(boss), moto);
		// The bare warhead takes the last HP within one frame, and the boss is destroyed.
		EngineLoop.Frame(F);
		Assert.True(dead);
		Assert.False(boss);
		// Every mesh is detached, darkened so red is below 0.2, and thrown at speed 32.
		Assert.All(meshes, m => Assert.True(m.transform.parent == null && m.material.color.r < 0.2f && Mathf.Abs(m.GetComponent<Rigidbody>().velocity.magnitude - 32) < 0.01f));
		Assert.Null(SampleSound2D.QueryEffect("1029"));
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
	}

	[Theory]
	[InlineData(4, 2, "0,0,1,1")]
	[InlineData(10, 3, "0,0,0,0,1,1,1,2,2,2")]
	[InlineData(3, 3, "0,1,2")]
	public void StageIsDamageTakenTimesStageCountOverMaxHP(int maxHP, int count, string stages)
	{
		StartApp();
		var moto = new GameObject("m").AddComponent<MotorcycleHost>();
		// The stage index is damage taken times stage count divided by maxHP, rounded down. With
		// maxHP 10 and 3 stages, after 4 hits it is 12 / 10 = 1, and after 7 hits it is 21 / 10 =
		// 2. Each bare-warhead hit deals 1, so maxHP hits destroy the boss.
		Boss boss = Boss.Create(T(BossType.car, maxHP, Enumerable.Range(0, count).Select(i => A("")).ToArray()));
		foreach (string s in stages.Split(','))
		{
			Assert.Equal(int.Parse(s), boss.template.attributeList.IndexOf(boss.attribute));
			boss.BeAttacked(Warhead(boss), moto);
			EngineLoop.Frame(F);
		}
		Assert.False(boss);
	}

	[Theory]
	[InlineData(BossType.car, "grenade", 0f)]
	[InlineData(BossType.beast, "grenade01", 0.75f)]
	[InlineData(BossType.copter, "saoshedibiao", 0f)]
	public void CombosFireMinToMaxShotsCombIntervalApartThenWaitCD(BossType type, string shot, float windUp)
	{
		StartApp();
		Random.InitState(5);
		Boss boss = Boss.Create(T(type, 5, A("", 1, 3, 0.5f, 0.1f)));
		boss.target = new GameObject("target").transform;
		float t0 = Time.time;
		boss.Play();
		var times = Watch(12, shot).Select(s => s.time).ToList();
		// The first shot comes one cooldown (0.5 s) after Play. The beast's grenade01 adds a 0.75
		// s wind-up to this gap and to every gap between combos.
		Assert.InRange(times[0] - t0, 0.5f + windUp, 0.55f + windUp);
		var combos = new List<int> { 1 };
		for (int i = 1; i < times.Count; i++)
		{
			float gap = times[i] - times[i - 1];
			// A gap under 0.3 s is within a combo and must be about the 0.1 s combo interval. Any
			// longer gap starts a new combo, one cooldown plus wind-up after the previous combo's
			// last shot.
			if (gap < 0.3f) { combos[combos.Count - 1]++; Assert.InRange(gap, 0.09f, 0.12f); }
			else { combos.Add(1); Assert.InRange(gap, 0.5f + windUp, 0.55f + windUp); }
		}
		// With seed 5, combos of every size from 1 to 3 occur in the 12 s.
		Assert.Equal(new[] { 1, 2, 3 }, combos.Distinct().OrderBy(c => c));
	}

	[Theory]
	[InlineData(0.1f, 11, 90)]
	[InlineData(0.3f, 11, 80)]
	[InlineData(0.3f, 0, 100)]
	public void CopterSweepHurtsAMotorUnderTheMarkAtMostOnceIn025s(float comb, int layer, int hp)
	{
		StartApp();
		var moto = Moto<MotorcycleHost>(Vector3.zero);
		moto.gameObject.layer = layer;
		Boss boss = Boss.Create(T(BossType.copter, 5, A("", 20, 20, 1, comb)));
		boss.target = moto.transform;
		boss.Play();
		// 20 shots a combo, with the first at 1 s, so the run ends half a gap after the 20th shot:
		// 2.95 s for a 0.1 s gap and 6.85 s for 0.3 s. Each hit costs 10, so the rows expect one
		// and two hits. Layer 11 is Motor in YHUtils' list, which numbers layers from 8, while
		// layer 0 is never hurt.
		EngineLoop.Run(1 + 19.5f * comb);
		Assert.Equal(hp, moto.HP);
		Assert.Equal(hp < 100, (bool)moto.transform.Find("hit"));
	}

	[Fact]
	public void GrenadeHurtsAMotorStopsAtFirstGroundContactAndBlowsUpWithoutItsBoss()
	{
		Boss boss = Boss.Create(T(BossType.car, 5, A("")));
		var moto = Moto<MotorcycleHost>(Vector3.zero);
		Grenade Throw(Vector3 at, Vector3 velocity)
		{
			var g = GameManager.PlayITOEffect("grenade", null, 5).gameObject.AddComponent<Grenade>();
			g.boss = boss;
			g.ATK = 30;
			g.transform.position = at;
			g.gameObject.AddComponent<Rigidbody>().velocity = velocity;
			return g;
		}
		// The first grenade flies at the motorcycle. The second falls onto the two road boxes
		// placed next.
		Grenade hit = Throw(new Vector3(0, 1, -3), Vector3.forward * 20), bounce = Throw(new Vector3(20, 1.2f, 0), new Vector3(1, -10, 5));
		Assert.NotNull(hit.GetComponent<SphereCollider>().material);
		foreach (float x in new[] { 20f, 21.5f })
			new GameObject("road").AddComponent<BoxCollider>().transform.position = new Vector3(x, 0, 0);
		RunUntil(() => !hit, 1);
		// One grenade of ATK 30 takes the motorcycle from 100 to 70.
		Assert.Equal(70, moto.HP);
		// Renamed so the later Find gets the second grenade's explosion and not this one.
		moto.transform.Find("baozha02").name = "seen";
		Rigidbody body = bounce.GetComponent<Rigidbody>();
		// On first contact with the road, the falling grenade keeps only its x speed: (1, -10, 5)
		// becomes (1, 0, 0).
		Assert.Equal(new Vector3(1, 0, 0), body.velocity);
		body.velocity = new Vector3(10, -1, 0);
		EngineLoop.Run(0.3f);
		// A velocity set after that first contact is left alone as the grenade moves over the road
		// boxes.
		Assert.Equal(new Vector3(10, -1, 0), body.velocity);
		Object.Destroy(boss.gameObject);
		EngineLoop.Frame(F);
		EngineLoop.Frame(F);
		// Two frames after its boss is destroyed, the grenade is gone, and an explosion stands
		// where it was.
		Assert.False(bounce);
		Assert.Equal(body.transform.position, GameObject.Find("baozha02").transform.position);
	}

	[Fact]
	public void RiderWearsSuitAndHatArmsWeaponsAndAttacks()
	{
		StartApp();
		var me = Moto<MotorcycleHost>(Vector3.zero);
		var rival = Moto<MotorcycleAI>(new Vector3(2, 0, 5));
		var combos = new List<int>();
		rival.onBeAttacked += (s, a, c) => combos.Add(c);
		Player p = me.player;
		Assert.True(p.skinMesh.activeSelf);
		Assert.False(p.transform.Find("skin02").gameObject.activeSelf);
		p.suit = new SuitTemplate { texPath = "Textures/Suit/suit01" };
		Assert.Equal("suit01", p.skinMesh.GetComponent<SkinnedMeshRenderer>().material.mainTexture.name);
		var hat = new HatTemplate { prefabPath = "Entities/Hat/hat01" };
		p.hat = hat;
		Transform worn = p.hatMountPoint.Find("hat01");
		// Setting the same template again keeps the worn hat.
		p.hat = hat;
		Assert.Same(worn, p.hatMountPoint.Find("hat01"));
		// A new template with the same path replaces the hat. The old one is only destroyed at the
		// end of the frame, hence the Frame before checking.
		p.hat = new HatTemplate { prefabPath = "Entities/Hat/hat01" };
		EngineLoop.Frame(F);
		Assert.False(worn);
		Assert.NotNull(p.hatMountPoint.Find("hat01"));

		// At level 1 the gun starts in the left hand with its muzzle fire hidden.
		p.SetWeapon(WeaponTemplate.Tem(1), 1);
		Transform gun = p.spinePoint.Find("weaponGunL/gun01"), fire = gun.Find("fire");
		Assert.False(fire.gameObject.activeSelf);
		var shots = new List<string>();
		float over = 0;
		p.onGunAttack = (n, all) => shots.Add(n + "/" + all);
		p.onGunAttackOver = i => over = i;
		Assert.True(p.CanAttack());
		me.Attack(rival);
		EngineLoop.Frame(F);
		// Attacking moves the gun to the right hand, turns on its trail and aims the right hand's
		// IK at the rival's spine.
		Assert.Equal("weaponGunR", gun.parent.name);
		Assert.True(gun.GetComponentInChildren<MeleeWeaponTrail>().Emit);
		Assert.Equal(rival.player.spinePoint.position, p.mainAnimator.ikPositions[AvatarIKGoal.RightHand]);
		Assert.Equal(new Vector3(1, 0, 1), p.mainAnimator.lookAtWeight);
		Assert.False(p.CanAttack());
		RunUntil(() => !p.attacking, 3);
		float end = Time.time;
		Assert.Equal(new[] { 0, 1, 2 }, combos);
		Assert.Equal(new[] { "1/3", "2/3" }, shots);
		// The rival is hit three times with combo indexes 0, 1 and 2, while onGunAttack reports
		// "1/3" and "2/3". onGunAttackOver receives 1.5, the same as the cooldown measured below.
		Assert.Equal(1.5f, over);
		Assert.True(fire.gameObject.activeSelf);
		RunUntil(p.CanAttack, 3);
		Assert.InRange(Time.time - end, 1.48f, 1.52f);

		me.Attack(rival);
		EngineLoop.Frame(F);
		p.InterruptAttack();
		EngineLoop.Run(1);
		// Interrupted after one frame, the attack lands no hit, so the count stays at the three
		// from before.
		Assert.Equal(3, combos.Count);
		Assert.False(p.attacking);

		p.SetWeapon(WeaponTemplate.Tem(2), 1);
		// Arming the stick destroys the gun.
		Assert.False(gun);
		Assert.NotNull(p.spinePoint.Find("weaponL/stick01"));
		me.Attack(rival);
		RunUntil(() => !p.attacking, 2);
		// The stick's attack lands one hit with combo index 0.
		Assert.Equal(new[] { 0, 1, 2, 0 }, combos);
	}

	[Fact]
	public void GunBurstStopsWhenTheTargetDiesAndClearsTheCooldown()
	{
		StartApp();
		var me = Moto<MotorcycleHost>(Vector3.zero);
		var rival = Moto<MotorcycleHost>(new Vector3(-2, 0, 5));
		Player p = me.player;
		p.SetWeapon(WeaponTemplate.Tem(1), 2);
		int shots = 0;
		bool over = false;
		p.onGunAttackOver = i => over = true;
		float t0 = Time.time;
		p.Attack(rival, n => { shots++; rival.HP = 0; });
		RunUntil(p.CanAttack, 2);
		// Killing the rival on the first shot ends the burst. onGunAttackOver is never called, and
		// attacking is allowed again 0.6 to 0.65 s after the start, with no 1.5 s cooldown.
		Assert.Equal((1, false), (shots, over));
		Assert.InRange(Time.time - t0, 0.6f, 0.65f);
	}

	[Theory]
	[InlineData(1, 1, 11, 60f, 120f, 8f, 1f)]
	[InlineData(1, 9, 11, 60f, 120f, 10f, 1f)]
	[InlineData(3, 0, 7, 0f, 180f, 3f, 0.5f)]
	[InlineData(2, 2, 2, 0f, 180f, 3f, 1f)]
	public void WeaponRaysFanOutByTypeAtTheClampedLevelsDistance(int key, int level, int n, float first, float last, float distance, float refY)
	{
		Player p = Player.Create(null, "skin01");
		p.SetWeapon(WeaponTemplate.Tem(key), level);
		Vector3[] rays = p.attackDetectDirections;
		Assert.Equal(n, rays.Length);
		for (int i = 0; i < n; i++)
		{
			Assert.Equal(distance, rays[i].magnitude, 3);
			// Angles are measured from Vector3.right and spread evenly from first to last. With 11
			// rays from 60 to 120 degrees, they step 6 degrees apart. Level 9 of weapon 1 gives
			// the distance 10.
			Assert.Equal(first + (last - first) * i / (n - 1), Vector3.Angle(Vector3.right, rays[i]), 3);
		}
		Assert.Equal(refY, p.attackRefPoint.localPosition.y);
	}

	[Fact]
	public void MotorcycleLosesHPToZeroItsRiderHurtsThenDies()
	{
		var m = Moto<MotorcycleHost>(Vector3.zero);
		Player p = m.player;
		p.hat = new HatTemplate { prefabPath = "Entities/Hat/hat01" };
		Transform hat = p.hatMountPoint.Find("hat01");
		p.SetWeapon(WeaponTemplate.Tem(2), 1);
		Transform stick = p.spinePoint.Find("weaponL/stick01");
		m.GetComponent<Rigidbody>().velocity = Vector3.forward * 10;
		m.Play();
		m.BeAttacked(30);
		// 30 damage leaves 70 and plays the hurt animation. The hat comes off with a velocity of
		// (±2, 2, 14).
		Assert.Equal(70, m.HP);
		Assert.Equal("hurt", p.mainAnimator.state);
		Assert.Null(hat.parent);
		Vector3 v = hat.GetComponent<Rigidbody>().velocity;
		Assert.Equal((2f, 2f, 14f), (Mathf.Abs(v.x), v.y, v.z));
		Assert.True(m.isPlaying);
		m.BeAttacked(100);
		// A hit larger than the HP left stops at 0, and the motorcycle stops playing.
		Assert.Equal(0, m.HP);
		Assert.False(m.isPlaying);
		Assert.Null(stick.parent);
		// Every rigidbody left on the rider becomes physical, has its collider enabled and keeps
		// the motorcycle's forward speed of 10.
		Assert.All(p.GetComponentsInChildren<Rigidbody>(), b => Assert.True(!b.isKinematic && b.GetComponent<Collider>().enabled && b.velocity == Vector3.forward * 10));
		GameObject rider = p.gameObject;
		EngineLoop.Frame(F);
		Assert.False(p);
		// One frame later the rider is destroyed, leaving the rider object without its Animator.
		Assert.Null(rider.GetComponent<Animator>());
		// Hits after death leave HP at 0.
		m.BeAttacked(5);
		Assert.Equal(0, m.HP);
	}

	[Fact]
	public void RocketHoversWithItsRayLightUntilMountedOnTheRider()
	{
		var rocket = YHUtils.Instantiate("Entities/Boss/rocket").GetComponent<Rocket>();
		Assert.NotNull(rocket.transform.Find("RayLight"));
		EngineLoop.Run(0.5f);
		// An unmounted rocket rises and turns: after 0.5 s it is above 0.1 and turned more than 50
		// degrees.
		Assert.True(rocket.transform.position.y > 0.1f && rocket.transform.eulerAngles.y > 50);
		Player p = Player.Create(null, "skin01");
		Assert.Same(rocket, rocket.AppendToPlayer(p));
		EngineLoop.Run(0.5f);
		// Half a second after AppendToPlayer, the rocket sits at zero on the rider's mount point
		// with its RayLight gone.
		Assert.Same(p.rockectMountPoint, rocket.transform.parent);
		Assert.Equal(Vector3.zero, rocket.transform.localPosition);
		Assert.Null(rocket.transform.Find("RayLight"));
		Assert.Equal("warhead", rocket.warHead.name);
	}

	[Fact]
	public void SoundKeysGiveTheirRowsClipLoopDelayAndVolume()
	{
		StartApp();
		AudioSource s = SampleSound2D.PlayEffect("1029");
		Assert.Equal(("copter_engine", true, 0.6f), (s.clip.name, s.loop, s.volume));
		Assert.Same(s, SampleSound2D.QueryEffect("1029"));
		SampleSound2D.StopEffect("1029");
		Assert.Null(SampleSound2D.QueryEffect("1029"));
		// The row's fields are separated by %^% in the order key, clip, loop, delay, volume.
		SoundTemplate.SetSerializeCsv("9%^%Sounds/gem%^%true%^%0.5%^%0.8");
		SampleSound2D.OnKey2Audio("9", out string clip, out bool loop, out float delay, out float volume);
		Assert.Equal(("Sounds/gem", true, 0.5f, 0.8f), (clip, loop, delay, volume));
		// Loads the real sound table again, since tables stay loaded between tests.
		SoundTemplate.SetSerializeCsv(Resources.Load<TextAsset>("Config/Sound").text);
	}

	[Fact]
	public void WeaponTableLinksItsRowsToTheOtherTables()
	{
		GameManager.Init();
		WeaponTemplate gun = WeaponTemplate.Tem(1);
		Assert.Equal((WeaponType.gun, "Entities/Weapon/gun01", "2001", "gun_shoot01", "1", true), (gun.type, gun.prefabPath, gun.sound.key, gun.motion.key, gun.quality.key, gun.singleHand));
		// Two-part attribute keys work either as two numbers or as one "1:2" string. The gun has
		// one attribute per level, and the second level attacks 4 times.
		Assert.Equal(new[] { WeaponAttributeTemplate.Tem(1, 1), WeaponAttributeTemplate.Tem("1:2") }, gun.attributeList);
		Assert.Equal(4, gun.attributeList[1].attackTimes);
		// Weapon keys have one part, so a two-part lookup finds nothing.
		Assert.Null(WeaponTemplate.Tem(1, 1));
		Assert.Same(gun, WeaponTemplate.Dic()["1"]);
	}

	[Theory]
	[InlineData("a,b", "a:b=gun a:b:c=stick")]
	[InlineData("a", "a:b=gun a:b:c=stick a:bc=None")]
	[InlineData("", "a:b=gun a:b:c=stick a:bc=None ab=None")]
	public void LisMatchesWholeKeySegmentsAndUnknownTypesAreNone(string keys, string found)
	{
		GameManager.Init();
		// Each row puts the key first and the type in the fourteenth field, with fields separated
		// by %^% and rows by %-% and a newline.
		WeaponTemplate.SetSerializeCsv(string.Join("%-%\n", new[] { "a:b gun", "a:b:c stick", "a:bc laser", "ab " }
			.Select(r => r.Split(' ')).Select(r => r[0] + string.Concat(Enumerable.Repeat("%^%", 13)) + r[1] + string.Concat(Enumerable.Repeat("%^%", 7)))));
		// Given keys must match whole colon-separated segments from the start, so "a" finds a:bc
		// but not ab. No keys lists every row, and laser or an empty type reads as None.
		Assert.Equal(found, string.Join(" ", WeaponTemplate.Lis(keys.Split(',', StringSplitOptions.RemoveEmptyEntries)).Select(w => w.key + "=" + w.type)));
		WeaponTemplate.SetSerializeCsv(Resources.Load<TextAsset>("Config/Weapon").text);
	}

	[Fact]
	public void PreviewMotorcycleHasNoCollidersOrRigidbody()
	{
		var parent = new GameObject("preview").transform;
		var bike = PreviewMotorcycle.Create(new MotorcycleTemplate { prefabPath = "Entities/Motorcycle/moto01" }, parent);
		Assert.Same(parent, bike.transform.parent);
		// A preview bike keeps its meshes but has no colliders and no rigidbody.
		Assert.Empty(bike.GetComponentsInChildren<Collider>());
		Assert.Null(bike.GetComponent<Rigidbody>());
		Assert.NotNull(bike.GetComponentInChildren<MeshRenderer>());
	}
}
