/*
 * Loads level01 into a GameWorldMap and checks the layout, the JSON export and its strict number
 * types, AI lane placement, and a run in which a host motorcycle is pushed forward. Helpers build
 * an empty or loaded map, add AI riders from one fixed template, add a host with a main camera
 * child, and drive frames until the host passes a z. Lane turns an x position into a lane index
 * for seven lanes 8/7 apart, with lane 3 at x 0. Element tests fetch named children of the map's
 * element node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class LevelTests : EngineTest
{
	const string Level = "Levels/level01";

	static GameWorldMap Map() => new GameObject("map").AddComponent<GameWorldMap>();

	static GameWorldMap Load()
	{
		GameWorldMap map = Map();
		map.Serialize(Level, true);
		return map;
	}

	/// <summary>
	/// Every AI gets the same moto, skin, suit, hat and weapon key "2", which the placement test
	/// checks.
	/// </summary>
	static AITemplate Ai() => new AITemplate { motorcycle = new MotorcycleTemplate { prefabPath = "Entities/Motorcycle/moto01" }, skin = "skin01", suit = new SuitTemplate { texPath = "Textures/Suit/suit01" }, hat = new HatTemplate { prefabPath = "Entities/Hat/hat01" }, weapon = WeaponTemplate.Tem("2") };

	static MotorcycleAI[] Ais(GameWorldMap map, int n)
	{
		// InitPlayers adds riders for the given templates. The helper returns every AI on the map,
		// including ones added by earlier calls, which is why callers take Last for a newcomer.
		map.InitPlayers(Enumerable.Range(0, n).Select(i => Ai()).ToList());
		return map.players.OfType<MotorcycleAI>().ToArray();
	}

	static MotorcycleHost Host(GameWorldMap map)
	{
		// The host carries a child camera tagged MainCamera, 3 up and 6 behind. Once added, it
		// becomes the host of the AIs on the map.
		var host = YHUtils.Instantiate("Entities/Motorcycle/moto01", map.transform).AddComponent<MotorcycleHost>();
		var cam = new GameObject("cam") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		YHUtils.AddChild(cam, host.transform, new Vector3(0f, 3f, -6f), Quaternion.identity, Vector3.one);
		map.AddPlayer(host);
		return host;
	}

	// Frames while the host rides forward at 10 a second.
	static void Drive(Motorcycle host, float z, Action each = null)
	{
		// Velocity is set again before every frame so physics does not slow the host. each runs
		// after every frame so watchers can sample state.
		while (host.transform.position.z < z)
		{
			host.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 10f);
			EngineLoop.Frame(1f / 60f);
			each?.Invoke();
		}
	}

	static T El<T>(GameWorldMap map, string name) => map.mapElementsNode.Find(name).GetComponent<T>();

	static float Lane(Motorcycle m) => (m.transform.position.x + 24f / 7f) * 7f / 8f;

	[Fact]
	public void LoadPlacesSegmentsElementsFinishAndShadowMap()
	{
		GameWorldMap map = Load();
		// Segments sit end to end: road01 is 40 long, so road02 starts at 40, and its 30 puts the
		// last road01 at 70 and the map end at 110. length, 100, is where progress reaches 1 and
		// the run completes.
		Assert.Equal(new[] { "road01:0", "road02:40", "road01:70" }, map.mapSegmentsNode.Cast<Transform>().Select(t => t.name + ":" + t.localPosition.z));
		// The level holds exactly one element of each MapElementType.
		Assert.Equal(Enum.GetValues<MapElementType>(), map.mapElementsNode.GetComponentsInChildren<MapElement>().Select(e => e.type).OrderBy(t => t));
		Assert.Equal(110f, map.mapLength);
		Assert.Equal(100f, map.length);
		Assert.Equal("level01", Shader.GetGlobalTexture("_Global_ShadowMap").name);
		// The shadow map globals come from the level: width 16, height 110 matching mapLength, and
		// offset 0.5.
		Assert.Equal(new[] { 16f, 110f, 0.5f }, new[] { "Width", "Height", "Offset" }.Select(k => Shader.GetGlobalFloat("_Global_ShadowMap_" + k)));
	}

	[Fact]
	public void ExportGivesTheLevelBackAndReloadsTheSame()
	{
		JsonData file = JsonMapper.ToObject(Resources.Load<TextAsset>(Level).text);
		((System.Collections.IDictionary)file).Remove("ShadowMap");
		JsonData json = Load().ToJson();
		Assert.Equal(file.ToJson(), json.ToJson());
		GameWorldMap copy = Map();
		// Serialize with false reloads the exported JSON without a shadow map, and exporting that
		// copy gives the same text again.
		copy.Serialize(json, false);
		Assert.Equal(file.ToJson(), copy.ToJson().ToJson());
	}

	[Fact]
	public void ExportSortsElementsByZThenXThenY()
	{
		GameWorldMap map = Map();
		// Four gems are given out of order as x,y,z. Export orders them by z, then x, then y, so
		// (2,0,3) comes first and (0,0,5) precedes (0,1,5) and (1,0,5).
		string gems = string.Join(",", new[] { "1,0,5", "0,1,5", "2,0,3", "0,0,5" }.Select(p => p.Split(',')).Select(p => $"{{\"path\":\"Entities/MapElement/Treasure/gem01\",\"px\":{p[0]}.0,\"py\":{p[1]}.0,\"pz\":{p[2]}.0}}"));
		map.Serialize(JsonMapper.ToObject("{\"MapSegments\":[{\"path\":\"road02\",\"posZ\":0,\"length\":30}],\"MapElements\":[" + gems + "]}"), false);
		JsonData elements = map.ToJson()["MapElements"];
		Assert.Equal(new[] { "2,0,3", "0,0,5", "0,1,5", "1,0,5" }, Enumerable.Range(0, 4).Select(i => $"{elements[i]["px"]},{elements[i]["py"]},{elements[i]["pz"]}"));
	}

	[Theory]
	[InlineData("\"px\":2.5", "\"px\":2", true, true)]
	[InlineData("\"posZ\":40", "\"posZ\":40.0", true, true)]
	[InlineData("\"ry\":90", "\"ry\":90.0", true, true)]
	[InlineData("\"width\":16.0", "\"width\":16", true, true)]
	[InlineData("\"width\":16.0", "\"width\":16", false, false)]
	public void SerializeReadsDoublesAndIntsStrictly(string from, string to, bool shadowMap, bool throws)
	{
		JsonData json = JsonMapper.ToObject(Resources.Load<TextAsset>(Level).text.Replace(from, to));
		Assert.Equal(throws, Record.Exception(() => Map().Serialize(json, shadowMap)) is InvalidCastException);
	}

	[Fact]
	public void RunEntersElementsOneAFrameCleansUpRecyclesRanksAndFinishes()
	{
		GameWorldMap map = Load();
		MotorcycleAI ai = Ais(map, 1)[0];
		MotorcycleHost host = Host(map);
		MapElement[] elements = map.mapElementsNode.GetComponentsInChildren<MapElement>();
		int completed = 0;
		map.onGameCompleted = () => completed++;
		map.Play();
		Assert.True(host.isPlaying && ai.isPlaying);
		// Play enters map elements one per frame, so after frame i exactly i are running for the
		// first eight frames.
		for (int i = 1; i <= 8; i++)
		{
			host.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 10f);
			EngineLoop.Frame(1f / 60f);
			Assert.Equal(i, elements.Count(e => e.isRunning));
		}
		// Rank 0 is the rider furthest ahead. The AI starts ahead, and the two swap once the host
		// has ridden to z 60.
		Assert.Equal((0, 1), (ai.rank, host.rank));
		Drive(host, 60f);
		// By z 60 the other elements are destroyed, and these six remain in hierarchy order.
		Assert.Equal(new[] { "anim01", "walker01", "obst01", "slow01", "car01", "terminal01" }, elements.Where(e => e).Select(e => e.name));
		Assert.Equal((1, 0), (ai.rank, host.rank));
		// Progress is the host's z over length 100, capped at 1 past the end.
		Assert.Equal(host.transform.position.z / 100f, map.gameProgress);
		Assert.Equal(0, completed);
		int past = 0;
		// onGameCompleted fires on every frame the host spends past z 100, not once. past counts
		// those frames and must equal completed.
		Drive(host, 100.5f, () => past += host.transform.position.z > 100f ? 1 : 0);
		Assert.True(past > 1 && completed == past);
		Assert.Equal(1f, map.gameProgress);
		// The three roads are recycled to sit end to end again from the old map end at 110: 40,
		// then 30, then 40 long.
		var segments = map.mapSegmentsNode.Cast<Transform>().Select(t => (t.localPosition.z, GameWorldUtils.CalcMapSegmentLength(t.gameObject))).OrderBy(s => s.z).ToArray();
		Assert.Equal(new[] { (110f, 40), (150f, 30), (180f, 40) }, segments);
		map.Stop();
		Assert.False(host.isPlaying || ai.isPlaying);
	}

	[Fact]
	public void InitPlayersFillsFreeLanesRowByRowAndRelaysAHit()
	{
		GameWorldMap map = Load();
		MotorcycleAI[] ais = Ais(map, 4);
		// The air block at z 12 blocks every lane of the third row.
		Assert.Equal(new[] { 4f, 8f, 16f }, ais.Select(a => a.transform.position.z));
		// Each AI sits on a lane centre.
		Assert.All(ais, a => Assert.Equal(Mathf.Round(Lane(a)), Lane(a), 3));
		Assert.All(ais, a => Assert.True(a.player.weapon.key == "2" && a.player.hat != null && a.host == null));
		MotorcycleHost host = Host(map);
		// A later call starts again at row z 4 and takes another free lane there. Every AI, old or
		// new, is now linked to the host.
		MotorcycleAI late = Ais(map, 1).Last();
		Assert.All(ais.Append(late), a => Assert.Same(host, a.host));
		Assert.Equal(4f, late.transform.position.z);
		Assert.NotEqual(ais[0].transform.position.x, late.transform.position.x);
		var hits = new List<(Motorcycle, Motorcycle, int)>();
		map.onAIBeAttacked = (sender, aggressor, combo) => hits.Add((sender, aggressor, combo));
		// A hit from one AI on another reaches onAIBeAttacked as (victim, attacker, combo 0)
		// within two seconds.
		ais[0].Attack(ais[1]);
		RunUntil(() => hits.Count > 0, 2f);
		Assert.Equal(new[] { ((Motorcycle)ais[1], (Motorcycle)ais[0], 0) }, hits);
		map.RemovePlayer(ais[2]);
		map.RemovePlayer(host);
		// RemovePlayer keeps the order of the remaining players.
		Assert.Equal(new Motorcycle[] { ais[0], ais[1], late }, map.players);
		map.Play();
		// With the host removed, a tenth of a second after Play enters no element.
		EngineLoop.Run(0.1f);
		Assert.DoesNotContain(map.mapElementsNode.GetComponentsInChildren<MapElement>(), e => e.isRunning);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(6)]
	[InlineData(-1)]
	public void AiTakesTheOnlyFreeLaneOrSkipsAFullRow(int free)
	{
		GameWorldMap map = Map();
		// Walls fill every lane of row z 4 except free, using the lane centres i × 8/7 - 24/7 that
		// Lane inverts. With free -1 the whole row is full: the first AI is not placed, and the
		// second still takes row 8.
		for (int i = 0; i < 7; i++)
			if (i != free) new GameObject("wall").AddComponent<BoxCollider>().transform.position = new Vector3(i * 8f / 7f - 24f / 7f, 0.5f, 4f);
		MotorcycleAI[] ais = Ais(map, 2);
		Assert.Equal(free < 0 ? new[] { 8f } : new[] { 4f, 8f }, ais.Select(a => a.transform.position.z));
		if (free >= 0) Assert.Equal(free, Lane(ais[0]), 3);
	}

	[Fact]
	public void LanesAreTriedInRandomOrder()
	{
		// With a fixed seed, 14 AIs on an empty map use at least five lanes. Trying lanes in a
		// fixed order would put them all in one lane.
		UnityEngine.Random.InitState(7);
		Assert.True(Ais(Map(), 14).Select(a => Mathf.RoundToInt(Lane(a))).Distinct().Count() >= 5);
	}

	[Fact]
	public void ElementsDoTheirPartInTheRun()
	{
		// Routes 2D sound keys through the proxy so QueryEffect can report the gem's 1010 effect
		// below.
		SampleSound2D.OnKey2Audio = Sound2DKey2AudioProxy.OnKey2Audio;
		GameWorldMap map = Load();
		MotorcycleAI ai = Ais(map, 1)[0];
		MotorcycleHost host = Host(map);
		var gem = El<MapElementGem>(map, "gem01");
		var walker = El<MapElementWalker>(map, "walker01");
		var car = El<MapElementVehicle>(map, "car01");
		// The extra glass mesh later becomes a loose 16-mass body along with body and cabin when
		// the car breaks up.
		YHUtils.AddChild(new GameObject("glass"), car.transform).AddComponent<MeshRenderer>();
		var obstacle = El<MapElementObstacle>(map, "obst01");
		GameObject animRoot = map.mapElementsNode.Find("anim01").GetChild(0).gameObject;
		var air = El<Collider>(map, "air01");
		Assert.True(air.isTrigger && air.gameObject.layer == 18);
		// The terminal uses its English texture, matching the LANG the base class sets.
		Assert.Equal("terminal_english", El<MeshRenderer>(map, "terminal01").material.mainTexture.name);
		Assert.All(obstacle.GetComponentsInChildren<Collider>(), c => Assert.True(c.isTrigger && c.attachedRigidbody.isKinematic));
		Assert.False(animRoot.activeSelf);
		int gems = 0;
		MapElementGem.onHostGetted = () => gems++;
		MapElementWalker struck = null;
		MapElementWalker.onBeStriked = (w, c) => struck = w;
		float carTop = 0f, carAtHit = -1f;
		// carAtHit is the car's speed when the host hits it with the frontlights off, -2 for any
		// other hit, and -1 if none happens.
		MapElementVehicle.onBeStriked = (v, c) => carAtHit = c.gameObject == host.gameObject && !v.transform.Find("frontlights").gameObject.activeSelf ? v.GetComponent<Rigidbody>().velocity.magnitude : -2f;
		var trace = new List<(bool, int)>();
		Action watch = () =>
		{
			// The AI rides through the gem first, then stops.
			ai.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, ai.transform.position.z < 22f ? 20f : 0f);
			// Each frame records whether the walker is walking and its rounded yaw, for the
			// ordering check below.
			trace.Add((walker.GetComponent<Animator>().GetBool(Animator.StringToHash("walking")), Mathf.RoundToInt(walker.transform.eulerAngles.y)));
			if (car) carTop = Mathf.Max(carTop, car.GetComponent<Rigidbody>().velocity.magnitude);
		};
		map.Play();
		ai.transform.position = new Vector3(0f, 0f, 4f);
		Drive(host, 12f, watch);
		// The AI has ridden past the gem by now, yet the count is 0: only the host collects it.
		Assert.True(gems == 0 && gem.isRunning);
		// Before the run the obstacle's colliders were triggers on kinematic bodies. By host z 12
		// they are solid and dynamic.
		Assert.All(obstacle.GetComponentsInChildren<Collider>(), c => Assert.False(c.isTrigger || c.attachedRigidbody.isKinematic));
		Assert.Equal("warhead", El<MapElementJumpingPlatform>(map, "jump01").rocket.warHead.name);
		Drive(host, 19.5f, watch);
		// The host's pickup counts once, disables the gem's collider, plays 1010 and adds an
		// Explode object. The gem stays and rises to between 1.5 and 1.8 by z 24.
		Assert.True(gems == 1 && !gem.GetComponent<Collider>().enabled && SampleSound2D.QueryEffect("1010") && map.mapElementsNode.Find("Explode"));
		Drive(host, 24f, watch);
		Assert.InRange(gem.transform.localPosition.y, 1.5f, 1.8f);
		Drive(host, 36f, watch);
		// The walker is seen standing at yaw 90 before it is first seen walking at yaw 0.
		Assert.InRange(trace.IndexOf((false, 90)), 0, trace.IndexOf((true, 0)) - 1);
		Assert.False(animRoot.activeSelf);
		Drive(host, 70f, watch);
		Assert.Same(walker, struck);
		Rigidbody[] bones = walker.GetComponentsInChildren<Rigidbody>();
		// Struck, the walker's bones move forward, the second 1.6 times as fast in z as the first,
		// and its own collider is off.
		Assert.Equal(1.6f, bones[1].velocity.z / bones[0].velocity.z, 3);
		Assert.True(bones[0].velocity.z > 0f && !walker.GetComponent<Collider>().enabled);
		Assert.True(animRoot.activeSelf && animRoot.transform.GetChild(0).localPosition.z > 0f);
		// The car peaks between 3.6 and 4 units a second, is at least 1 slower when the host hits
		// it, and is then destroyed.
		Assert.InRange(carTop, 3.6f, 4f);
		Assert.InRange(carAtHit, 0f, carTop - 1f);
		Assert.False(car);
		Assert.All(new[] { "body", "cabin", "glass" }, n => Assert.Equal(16f, map.mapElementsNode.Find(n).GetComponent<Rigidbody>().mass));
		var animated = YHUtils.Instantiate("Entities/MapElement/Animated/anim01").GetComponent<MapElementAnimated>();
		animated.launchMode = MapElementAnimated.LaunchMode.immediate;
		animated.Serialize(JsonMapper.ToObject("{\"px\":0.0,\"py\":0.0,\"pz\":0.0,\"rx\":0,\"ry\":0,\"rz\":0}"));
		// In immediate mode, Enter alone turns the animated root on, while in the run it waited
		// until the host was further on.
		animated.Enter();
		Assert.True(animated.transform.GetChild(0).gameObject.activeSelf);
	}

	[Theory]
	[InlineData(0f, 1f, false)]
	[InlineData(-0.3f, 0.95f, false)]
	[InlineData(-0.4f, 0.92f, true)]
	public void WalkerDiesOnlyWhenNotStruckAtAGlancingAngle(float vx, float vz, bool dies)
	{
		var walker = YHUtils.Instantiate("Entities/MapElement/Walker/walker01").GetComponent<MapElementWalker>();
		walker.Serialize(JsonMapper.ToObject("{\"px\":0.0,\"pz\":0.0,\"ry\":0}"));
		walker.Enter();
		var ball = new GameObject("ball");
		ball.transform.position = new Vector3(0.6f, 0f, 0f);
		ball.AddComponent<SphereCollider>();
		// A ball 0.6 units to the side moves at about 1 unit a second. Only the case with x -0.4
		// stops the walker and turns on Bip001; moving straight along z or with x -0.3 leaves it
		// running.
		ball.AddComponent<Rigidbody>().velocity = new Vector3(vx, 0f, vz);
		EngineLoop.Frame(0.02f);
		Assert.Equal(dies, walker.transform.Find("Bip001").gameObject.activeSelf);
		Assert.Equal(dies, !walker.isRunning);
	}

	[Fact]
	public void SegmentSizeLengthAndShadowMapSwap()
	{
		GameObject road = YHUtils.Instantiate("road01");
		road.transform.position = new Vector3(5f, 0f, 100f);
		// Vector3 == compares within Unity's tolerance. road01 at (5, 0, 100) measures 8.5 by 1.2
		// by 40, and road02's length comes back as the int 30.
		Assert.True(new Vector3(8.5f, 1.2f, 40f) == GameWorldUtils.CalcMapSegmentSize(road));
		Assert.Equal(30, GameWorldUtils.CalcMapSegmentLength(YHUtils.Instantiate("road02")));
		var level = Resources.Load<Texture>("Textures/ShadowMap/level01");
		GameWorldUtils.SetShadowMap(level, 16f, 110f, 0.5f);
		// Setting the same texture twice keeps the loaded asset marked DontUnloadUnusedAsset.
		// SetDefaultShadowMap releases it, so a new load gives a new object, and it points the
		// global at DefaultShadowMap with width 1.
		GameWorldUtils.SetShadowMap(level, 16f, 110f, 0.5f);
		Assert.Same(level, Resources.Load<Texture>("Textures/ShadowMap/level01"));
		Assert.Equal(HideFlags.DontUnloadUnusedAsset, level.hideFlags);
		GameWorldUtils.SetDefaultShadowMap();
		Assert.NotSame(level, Resources.Load<Texture>("Textures/ShadowMap/level01"));
		Assert.Equal("DefaultShadowMap", Shader.GetGlobalTexture("_Global_ShadowMap").name);
		Assert.Equal(1f, Shader.GetGlobalFloat("_Global_ShadowMap_Width"));
	}
}
