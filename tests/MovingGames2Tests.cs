/*
 * Plays three more runner games (lane harvesting, run-and-jump and swamp jumping), then checks
 * their star, random-window and neighbour-index rules directly. Open builds a root with the game
 * component, a PROGRESS bar and a PROGRESS-FAIL bar, then starts the level; GameRunNJump gets a
 * slider bar with a "slider" child instead of the plain PROGRESS bar. The scene helpers place the
 * player, obstacles and buttons. Carry forces a contact by moving an object onto the runner for
 * 0.1 s. The last test creates game objects without running constructors and calls their
 * non-public methods by reflection, with no scene at all.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class MovingGames2Tests
{
	public MovingGames2Tests()
	{
		Scene.Reset();
	}

	/// <summary>
	/// build runs before the bars are added, so the configuration cannot reach them.
	/// </summary>
	static void Open<T>(string id, Action<T, GameObject> build) where T : Game
	{
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			build(root.AddComponent<T>(), root);
			GameObject bar = Scene.Obj("PROGRESS", root, 0, 350);
			if (typeof(T) == typeof(GameRunNJump))
			{
				bar.AddComponent<ProgressBarSlider>();
				Scene.Obj("slider", bar);
			}
			else
				bar.AddComponent<ProgressBar>();
			Scene.Obj("PROGRESS-FAIL", root, 0, 300).AddComponent<ProgressBar>();
		};
		Scene.StartLevel(id);
	}

	static GameObject Box(string name, GameObject parent, float x, float y, float size, string tag = "Untagged")
	{
		GameObject o = Scene.Obj(name, parent, x, y, size);
		o.AddComponent<BoxCollider>();
		o.tag = tag;
		return o;
	}

	static AnimationClip Loop(string name)
	{
		AnimationClip clip = Scene.Anim(name);
		clip.wrapMode = WrapMode.Loop;
		return clip;
	}

	static GameObject Deep(string name) => ObjBase.findWithNameDeep(ObjBase.ROOT, name);
	static float Count(string bar) => Deep(bar).GetComponent<ProgressBar>().count;
	static string Result(string menu) => ObjBase.findWithNameDeep(GameObject.Find(menu), "txt-result").GetComponent<ObjectText>().txt;

	static void Key(KeyCode key)
	{
		PlayerLoop.KeyDown(key);
		PlayerLoop.Step();
	}

	/// <summary>
	/// The private method is matched by the runtime types of the arguments, so each argument must
	/// have the parameter's exact type, for example 3f rather than 3 for a float.
	/// </summary>
	static object Call(object o, string method, params object[] args)
	{
		return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(o, args);
	}

	static void Set(object o, string field, object value)
	{
		o.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
	}

	// Lanes at y -150, 0, 150; one segment a second, each with an item in lane 1 and two close stones in lane 2;
	// a hit on the first stone plays the hit clip past the next step.
	static ObjectAnimationPlayer Harvest(float walkerY)
	{
		// Segments move at speed 1000 and a lane change takes 0.1 s. Three items win and two fails
		// are allowed. The walker's clips are a looping walk at index 0 and a 0.8 s hit at index
		// 1.
		Open<GameRunHarvest>("scene-10", (g, root) =>
		{
			g.ways = new[] { new Vector3(0, -150, 0), Vector3.zero, new Vector3(0, 150, 0) };
			g.onItemAudios = new AudioClip[1];
			g.onObstacleAudios = new AudioClip[1];
			g.segsSpeedMin = g.segsSpeedMax = 1000;
			g.walkerMoveTime = 0.1f;
			g.walkerSpeedRateMin = 1.5f;
			g.itemsCountMax = 3;
			g.failCountMax = 2;
			Scene.Obj("WALKER", root, 0, walkerY, 100).AddComponent<ObjectAnimationPlayer>().clips = new[] { Loop("walk"), Scene.Anim("hit", 0.8f) };
			GameObject seg = Scene.Obj("seg", Scene.Obj("SEGMENTS", root));
			Scene.Obj("item", seg, 500, 0, 40).tag = "ITEM";
			Scene.Obj("stone", seg, 250, 150, 40).tag = "OBSTACLE";
			Scene.Obj("stone", seg, 400, 150, 40).tag = "OBSTACLE";
			Box("button-up", root, 450, 100, 80);
			Box("button-down", root, 450, -100, 80);
		});
		return Deep("WALKER").GetComponent<ObjectAnimationPlayer>();
	}

	[Fact]
	public void RunHarvestCollectsItemsInItsLaneIsHitOnceByCloseStonesAndWins()
	{
		// The walker moves up into the stone lane. After 0.3 s it is at y 150 playing hit, and 0.8
		// s later walk is back at speed 1.5 while hit plays at speed 1. The two close stones cost
		// one fail, leaving the bar at 2. Back in the middle lane, all 3 items are collected and
		// the win gives 2 stars.
		ObjectAnimationPlayer walker = Harvest(0);
		Key(KeyCode.UpArrow);
		PlayerLoop.Run(0.3f);
		Assert.Equal(150, walker.transform.localPosition.y, 3);
		Assert.Equal(1, walker.GetPlayingIndex());
		PlayerLoop.Run(0.8f);
		Assert.Equal(0, walker.GetPlayingIndex());
		Assert.Equal(1, walker.GetComponent<Animation>()["hit"].speed);
		Assert.Equal(1.5f, walker.GetComponent<Animation>()["walk"].speed);
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		PlayerLoop.Tap(Deep("button-down"));
		PlayerLoop.Run(0.2f);
		Assert.Equal(0, walker.transform.localPosition.y, 3);
		Assert.True(Scene.Until(() => GameObject.Find("MENU-WIN(Clone)") != null, 6));
		Assert.Equal(3, Count("PROGRESS"));
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		Assert.Equal(2, ACCOUNT.GetStars("scene-10"));
		Assert.Equal("ошибки: 1", Result("MENU-WIN(Clone)"));
	}

	[Fact]
	public void RunHarvestSnapsToTheNearestLaneScalesByLaneAndFailsAfterMaxHits()
	{
		// Starting at y 75, halfway between two lanes, the walker snaps to the middle lane at y 0.
		// Its x scale is 100 × (1 − index / 6) for three lanes: 100 × (1 − 1/6) at lane index 1
		// and 100 × (1 − 2/6) at lane index 2.
		ObjectAnimationPlayer walker = Harvest(75);
		Assert.Equal(0, walker.transform.localPosition.y, 3);
		Assert.Equal(100 * (1 - 0.5f / 3), walker.transform.localScale.x, 3);
		Key(KeyCode.UpArrow);
		PlayerLoop.Run(0.15f);
		// A right key changes no lane, so the walker stays among the stones until the level fails.
		// After the fail the segments stop moving.
		Key(KeyCode.RightArrow);
		PlayerLoop.Run(0.15f);
		Assert.Equal(150, walker.transform.localPosition.y, 3);
		Assert.Equal(100 * (1 - 1f / 3), walker.transform.localScale.x, 3);
		Assert.True(Scene.Until(() => GameObject.Find("MENU-FAIL(Clone)") != null, 4));
		Assert.Equal(0, Count("PROGRESS-FAIL"));
		Assert.Equal(0, Count("PROGRESS"));
		Vector3 seg = Deep("seg(Clone)").transform.position;
		PlayerLoop.Run(0.5f);
		Assert.Equal(seg, Deep("seg(Clone)").transform.position);
	}

	// One stone and one star, each on a 2 s clip, far from the runner until a test carries them in.
	static void RunNJump(float runTime)
	{
		// The obstacle delay and flight time are both fixed at 1 s, the bonus delay at 2 s, and
		// the jump and down clips last 0.5 s. The stone and the star start 600 units right of the
		// runner, so they reach it only through Carry.
		Open<GameRunNJump>("scene-2", (g, root) =>
		{
			g.runTime = runTime;
			g.damageName = "DAMAGE";
			g.clipRun = Loop("run");
			g.clipJump = Scene.Anim("jump", 0.5f);
			g.clipDown = Scene.Anim("down", 0.5f);
			g.minObstacleDelay = g.maxObstacleDelay = g.minObstacleTime = g.maxObstacleTime = 1;
			g.minBonusDelay = g.maxBonusDelay = 2;
			Box("RUNNER", root, -300, -200, 100).AddComponent<MeshRenderer>();
			Scene.Obj("DAMAGE", root, 0, 200, 50);
			foreach (GameObject o in new[] { Box("stone", root, 300, -200, 80, "OBSTACLE"), Box("star", root, 300, 0, 60, "BONUS") })
			{
				Animation anim = o.AddComponent<Animation>();
				anim.clip = Scene.Anim(o.name + "-fly", 2);
				anim.AddClip(anim.clip, anim.clip.name);
			}
			Box("button-jump", root, 450, 0, 80);
			Box("button-down", root, 450, -200, 80);
		});
	}

	// Where the clip would carry the object into the runner, once it is out and the runner is awake.
	static void Carry(string name)
	{
		// Waits up to 4 s for the object to be active and the runner's Rigidbody awake, since a
		// sleeping body reports no contacts. After a further 0.2 s the object is placed on the
		// runner for 0.1 s, then put back.
		GameObject o = Deep(name), runner = Deep("RUNNER");
		Assert.True(Scene.Until(() => o.activeSelf && !runner.GetComponent<Rigidbody>().IsSleeping(), 4));
		PlayerLoop.Run(0.2f);
		Vector3 start = o.transform.position;
		o.transform.position = runner.transform.position;
		PlayerLoop.Run(0.1f);
		o.transform.position = start;
	}

	[Fact]
	public void RunNJumpJumpsOnlyWhileRunningLosesALifeToAStoneGetsOneBackAndWins()
	{
		RunNJump(6);
		Animation runner = Deep("RUNNER").GetComponent<Animation>();
		// Jump is accepted while running. The down key during the 0.5 s jump is ignored, and once
		// run resumes, down is accepted.
		PlayerLoop.Tap(Deep("button-jump"));
		Key(KeyCode.DownArrow);
		Assert.Equal("jump", runner.clip.name);
		PlayerLoop.Run(0.5f);
		Assert.Equal("run", runner.clip.name);
		Key(KeyCode.DownArrow);
		Assert.Equal("down", runner.clip.name);

		// A stone takes a life, so the bar goes from 3 to 2, and starts the damage effect: the
		// runner turns partly transparent and DAMAGE grows past half its size of 50. A star gives
		// the life back.
		Carry("stone");
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		PlayerLoop.Run(0.4f);
		Assert.True(runner.GetComponent<Renderer>().material.color.a < 0.9f);
		Assert.True(Deep("DAMAGE").transform.localScale.x > 25);
		Carry("star");
		Assert.Equal(3, Count("PROGRESS-FAIL"));
		Carry("stone");
		Assert.Equal(2, Count("PROGRESS-FAIL"));

		// A runTime of 6 ends in a win. The slider stops at x 250 and the damage effect is
		// cleared. Two stones less one star leave one mistake, which gives 2 stars.
		Assert.True(Scene.Until(() => GameObject.Find("MENU-WIN(Clone)") != null, 4));
		Assert.Equal(250, Deep("slider").transform.localPosition.x);
		Assert.Equal(1, runner.GetComponent<Renderer>().material.color.a);
		Assert.Equal(0, Deep("DAMAGE").transform.localScale.x);
		Assert.Equal(2, ACCOUNT.GetStars("scene-2"));
		Assert.Equal("ошибки: 1", Result("MENU-WIN(Clone)"));
	}

	[Fact]
	public void RunNJumpBonusNeverGoesBelowNoMistakesAndThreeStonesFail()
	{
		// A star at full lives keeps the count at 3 rather than storing an extra life, so three
		// stones then take it to 0 and fail. The runTime of 20 keeps a win from coming first.
		RunNJump(20);
		Carry("star");
		for (int i = 0; i < 3; i++)
			Carry("stone");
		PlayerLoop.Step();
		Assert.Equal(0, Count("PROGRESS-FAIL"));
		Assert.NotNull(GameObject.Find("MENU-FAIL(Clone)"));
	}

	// One path of sinking lilies (2 s after the jumper lands) through water and gaps.
	static void Swamp()
	{
		// Five steps lead to the finish on a single path. The lily is an inactive template that
		// sinks through frames up to 3, with 0.5 s per frame and 1 s on the last.
		Open<GameSwampJump>("scene-11", (g, root) =>
		{
			g.gameStepsMax = 5;
			g.waysCount = 1;
			g.clipIdle = Loop("idle");
			g.clipJump = Scene.Anim("jump", 0.5f);
			Scene.Obj("JUMPER", root, 0, -250, 100);
			Scene.Obj("FINISH", root, 0, 600, 300);
			Box("button-left", root, -450, -300, 80);
			Box("button-right", root, 450, -300, 80);
			GameObject lily = Scene.Obj("lily", root, 0, 0, 100);
			lily.tag = "ITEM";
			AnimatedSprite sink = lily.AddComponent<AnimatedSprite>();
			sink.frontAndBack = false;
			sink.lastCader = 3;
			sink.caderDelay = 0.5f;
			sink.lastCaderDelay = 1;
			lily.SetActive(false);
			g.itemsProtos = new[] { lily };
			g.emptyProtos = new[] { Scene.Obj("water", root) };
			g.emptyProtos[0].SetActive(false);
			g.itemsProperties = g.emptyProperties = new[] { new Vector3(0, 1, -1) };
		});
	}

	static GameObject ItemAt(float dx, float dy)
	{
		// Finds an item lying at offset (dx, dy) from the jumper and 10 units further in z, within
		// 1 unit.
		Vector3 j = Deep("JUMPER").transform.position;
		return GameObject.FindGameObjectsWithTag("ITEM").FirstOrDefault(o => (o.transform.position - j - new Vector3(dx, dy, 10)).magnitude < 1);
	}

	static void Jump(bool onItem, bool tap = false)
	{
		// A right jump lands on an item when one lies at (+150, +150), so right is pressed exactly
		// when that matches onItem. For example, onItem false with an item on the right gives
		// left. The 0.6 s run covers the 0.5 s jump clip.
		bool right = (ItemAt(150, 150) != null) == onItem;
		if (tap)
			PlayerLoop.Tap(Deep(right ? "button-right" : "button-left"));
		else
			Key(right ? KeyCode.RightArrow : KeyCode.LeftArrow);
		PlayerLoop.Run(0.6f);
	}

	[Fact]
	public void SwampJumpStepsAlongTheItemsMissesIntoWaterHopsAheadAndWins()
	{
		Swamp();
		Jump(true, true);
		// The landing activates the lily under the jumper. A miss then leaves no item underneath
		// and the fail bar at 2, and 0.6 s later the jumper stands on an item again.
		Assert.True(ItemAt(0, 0).GetComponent<GameSwampJump_Item>().IsActivated());
		Jump(false);
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		Assert.Null(ItemAt(0, 0));
		PlayerLoop.Run(0.6f);
		Assert.NotNull(ItemAt(0, 0));
		// A miss also counts as a step: 1 + 1 + 3 = 5 reaches gameStepsMax. By then the finish has
		// scrolled below y 0, and one mistake gives 2 stars.
		for (int i = 0; i < 3; i++)
			Jump(true);
		Assert.Equal(5, Count("PROGRESS"));
		Assert.True(Deep("FINISH").transform.position.y < 0);
		Assert.True(Scene.Until(() => GameObject.Find("MENU-WIN(Clone)") != null, 2));
		Assert.Equal(2, ACCOUNT.GetStars("scene-11"));
		Assert.Equal("ошибки: 1", Result("MENU-WIN(Clone)"));
	}

	[Fact]
	public void SwampJumpSinkingLilyIsAMissAndThreeMissesFail()
	{
		Swamp();
		// A jumper that stays on a lily is still on it after 1.5 s. At 2 s the lily has sunk and
		// counts as a miss, leaving the bar at 2. Two misses into water then take the bar to 1 and
		// 0 and fail the level.
		Jump(true);
		PlayerLoop.Run(1.5f);
		Assert.NotNull(ItemAt(0, 0));
		PlayerLoop.Run(0.5f);
		Assert.Equal(2, Count("PROGRESS-FAIL"));
		PlayerLoop.Run(0.6f);
		Assert.NotNull(ItemAt(0, 0));
		for (int i = 1; i < 3; i++)
		{
			Jump(false);
			Assert.Equal(2 - i, Count("PROGRESS-FAIL"));
			PlayerLoop.Run(0.6f);
		}
		Assert.NotNull(GameObject.Find("MENU-FAIL(Clone)"));
	}

	[Fact]
	public void StarsFollowMistakesOrTimeAndRandomRulesKeepTheirWindows()
	{
		// With failCountMax 4, failCount 0 to 4 maps to stars 3, 2, 1, 1, 0 on scene-2 for all
		// three games. On scene-1A only GameRunNJump keeps that mapping, and the other two return
		// 3 for every count.
		foreach (string level in new[] { "scene-2", "scene-1A" })
		{
			Game.SetCurrLevel(LEVELS.GetLevel(level));
			foreach (Type t in new[] { typeof(GameRunHarvest), typeof(GameRunNJump), typeof(GameSwampJump) })
			{
				// GetUninitializedObject skips constructors and field initializers, so only the
				// fields set here hold values.
				object g = RuntimeHelpers.GetUninitializedObject(t);
				Set(g, t == typeof(GameRunNJump) ? "maxFailCount" : "failCountMax", 4);
				int[] stars = Enumerable.Range(0, 5).Select(f => { Set(g, "failCount", f); return (int)Call(g, "currStars"); }).ToArray();
				Assert.Equal(level == "scene-2" || t == typeof(GameRunNJump) ? new[] { 3, 2, 1, 1, 0 } : new[] { 3, 3, 3, 3, 3 }, stars);
			}
		}

		object run = RuntimeHelpers.GetUninitializedObject(typeof(GameRunNJump));
		// getRated(3, 5, w) draws from a window a quarter of the range wide, 0.5 of 3–5, whose
		// bottom moves down as w grows, at 4.5 − 1.5w. That gives 4.5–5 at w 0, 3.75–4.25 at 0.5
		// and 3–3.5 at 1.
		foreach (float[] w in new[] { new[] { 0, 4.5f, 5 }, new[] { 0.5f, 3.75f, 4.25f }, new[] { 1, 3, 3.5f } })
			Assert.All(Enumerable.Range(0, 100).Select(i => (float)Call(run, "getRated", 3f, 5f, w[0])), t => Assert.InRange(t, w[1], w[2]));

		object swamp = RuntimeHelpers.GetUninitializedObject(typeof(GameSwampJump));
		Vector3[] props = { new Vector3(0, 1, -1), new Vector3(2, 3, 4) };
		// Each case takes 400 draws. With 1 or 5 steps only index 0 comes out. With 3 steps index
		// 1 comes out about three times in four (260–340). With none allowed at 5 steps, -1 comes
		// out about half the time (160–240).
		Func<int, bool, int[]> draws = (steps, none) => Enumerable.Range(0, 400).Select(i => (int)Call(swamp, "getRandomIndex", props, steps, none)).ToArray();
		Assert.All(draws(1, false), i => Assert.Equal(0, i));
		Assert.InRange(draws(3, false).Count(i => i == 1), 260, 340);
		Assert.All(draws(5, false), i => Assert.Equal(0, i));
		Assert.InRange(draws(5, true).Count(i => i == -1), 160, 240);
		// With NX 7, nextIndex moves to a neighbour inside 0..6: from 0 it gives only 1, from 6
		// only 5, and from 3 both 2 and 4 occur.
		Set(swamp, "NX", 7);
		Assert.All(Enumerable.Range(0, 50).Select(i => (int)Call(swamp, "nextIndex", 0)), i => Assert.Equal(1, i));
		Assert.All(Enumerable.Range(0, 50).Select(i => (int)Call(swamp, "nextIndex", 6)), i => Assert.Equal(5, i));
		Assert.Equal(new[] { 2, 4 }, Enumerable.Range(0, 50).Select(i => (int)Call(swamp, "nextIndex", 3)).Distinct().OrderBy(i => i));
	}
}
