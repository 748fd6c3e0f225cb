/*
 * Plays three moving mini-games (catching falling items, a race past rocks and dodging falling
 * stones) through the player loop. The tests check movement, hits, the progress bars, and the
 * stars and result text that get recorded. Open installs a builder that adds the game component,
 * the PROGRESS, PROGRESS-FAIL and SCALE bars and the left and right buttons, lets the test
 * configure the game, then starts the level. Helpers find falling objects, steer by key or button
 * and wait for the result menu. Some tests drive a single moving part on its own in a bare reset
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MovingGames1Tests
{
	public MovingGames1Tests()
	{
		Scene.Reset();
	}

	/// <summary>
	/// The builder runs on every scene load. build comes last so that it can attach children and
	/// set fields once the shared bars and buttons exist.
	/// </summary>
	static void Open<T>(string levelId, Action<GameObject, T> build) where T : Game
	{
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			T game = root.AddComponent<T>();
			foreach (string bar in new[] { "PROGRESS", "PROGRESS-FAIL", "SCALE" })
				Scene.Obj(bar, root, 0, -360).AddComponent<ProgressBar>();
			Scene.Obj("button-left", root, -400, -330, 80).AddComponent<BoxCollider>();
			Scene.Obj("button-right", root, 400, -330, 80).AddComponent<BoxCollider>();
			build(root, game);
		};
		Scene.StartLevel(levelId);
	}

	static float Count(string bar)
	{
		return GameObject.Find(bar).GetComponent<ProgressBar>().count;
	}

	/// <summary>
	/// Returns the first of the named objects that exists right now, or null when none does.
	/// </summary>
	static GameObject Flying(params string[] names)
	{
		return names.Select(GameObject.Find).FirstOrDefault(obj => obj != null);
	}

	static float X(string name)
	{
		return GameObject.Find(name).transform.position.x;
	}

	/// <summary>
	/// A key is read only on the next Step, while a tap acts at once. The 0.25 s that follows
	/// covers the 0.2 s moves configured here, so positions are final when Press returns.
	/// </summary>
	static void Press(bool right, bool keys)
	{
		if (keys)
		{
			PlayerLoop.KeyDown(right ? KeyCode.RightArrow : KeyCode.LeftArrow);
			PlayerLoop.Step();
		}
		else
			PlayerLoop.Tap(GameObject.Find(right ? "button-right" : "button-left"));
		PlayerLoop.Run(0.25f);
	}

	/// <summary>
	/// Stars are checked at once. The menu is given up to 1.5 s to appear before its result text is
	/// read.
	/// </summary>
	static void AssertResult(string menu, string levelId, int stars, string result)
	{
		Assert.Equal(stars, ACCOUNT.GetStars(levelId));
		Assert.True(Scene.Until(() => GameObject.Find(menu) != null, 1.5f));
		Assert.Equal(result, Scene.Child(menu, "txt-result").GetComponent<ObjectText>().txt);
	}

	// GameItemsCatch: balls fall from x -100 or 100; the catcher hangs under the jumper at x 0.

	static void OpenCatch(int countMax, float catcher = 60)
	{
		// Flights last 1–1.5 s and gaps 2–2.5 s, and two fails are allowed. The default 60-wide
		// catcher is narrower than the 200 between the drop points, so a catch needs steering. A
		// 1000-wide catcher covers both points.
		Open<GameItemsCatch>("scene-3", (root, game) =>
		{
			game.flyAxis = new Vector2(0, -1);
			game.flyTimeMin = 1;
			game.flyTimeMax = 1.5f;
			game.delayMin = 2;
			game.delayMax = 2.5f;
			game.countMax = countMax;
			game.failCountMax = 2;
			game.onCatchAudios = new[] { Scene.Clip("catch", 0.2f) };
			game.onLostAudios = new[] { Scene.Clip("lost", 0.2f) };
			GameObject items = Scene.Obj("ITEMS", root);
			Scene.Obj("ball-1", items, -100, 300, 40).AddComponent<BoxCollider>();
			Scene.Obj("ball-2", items, 100, 300, 40).AddComponent<BoxCollider>();
			GameObject jumper = Scene.Obj("jumper", root);
			jumper.AddComponent<GameItemsCatch_Jumper>().time = 0.2f;
			GameObject box = Scene.Obj("CATCHER", jumper, 0, -250, 60);
			box.transform.localScale = new Vector3(catcher, 60, 1);
			box.AddComponent<BoxCollider>();
		});
	}

	static void Ball(bool chase)
	{
		GameObject ball = null;
		// Waits up to 3 s for a ball clone. When chasing, it presses toward the ball up to three
		// times until the jumper is within 1 unit of its x. It then waits for the ball to be
		// removed, by a catch or a miss.
		Assert.True(Scene.Until(() => (ball = Flying("ball-1(Clone)", "ball-2(Clone)")) != null, 3));
		for (int i = 0; chase && i < 3 && Math.Abs(ball.transform.position.x - X("jumper")) > 1; i++)
			Press(ball.transform.position.x > X("jumper"), false);
		Assert.True(Scene.Until(() => ball == null, 2));
	}

	[Fact]
	public void CatcherMovedByTheButtonsWinsAtCountMaxAndAMissCostsAStar()
	{
		OpenCatch(3);
		// The first ball is missed and leaves the fail bar at 2. Three chased catches then fill
		// PROGRESS to countMax 3 and win with 2 stars.
		Ball(false);
		Assert.Equal(2f, Count("PROGRESS-FAIL"));
		for (int i = 0; i < 3; i++)
			Ball(true);
		Assert.Equal(3f, Count("PROGRESS"));
		AssertResult("MENU-WIN(Clone)", "scene-3", 2, "пропущено: 1");

		// The jumper moves in local space: under a shelf at x 50, one right key sets its local
		// position to (100, 0, 0).
		Scene.Reset();
		GameObject jumper = Scene.Obj("jumper", Scene.Obj("shelf", null, 50, -100));
		jumper.AddComponent<GameItemsCatch_Jumper>().time = 0.2f;
		Press(true, true);
		Assert.Equal(new Vector3(100, 0, 0), jumper.transform.localPosition);
	}

	[Fact]
	public void EachMissTakesAStarOffTheHudUntilTheLimitFails()
	{
		OpenCatch(3);
		// After the first miss star 2 is the last full star, and after the second miss star 1. The
		// third miss drops the HUD progress to 0 and fails the level with no stars and one fail in
		// a row.
		foreach (int stars in new[] { 2, 1 })
		{
			Ball(false);
			Assert.Equal("star-full.png", Scene.Child("INTERFACE", "star-" + stars).GetComponent<SpriteTextureMap2D>().pictureName);
			Assert.Equal("star-empty.png", Scene.Child("INTERFACE", "star-" + (stars + 1)).GetComponent<SpriteTextureMap2D>().pictureName);
		}
		Ball(false);
		Assert.Equal(0, GameObject.Find("INTERFACE").GetComponent<Interface>().progressValue);
		AssertResult("MENU-FAIL(Clone)", "scene-3", 0, "");
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-3"));
	}

	static float[] Logged(string key)
	{
		// Parses the number that follows the key in each matching log line.
		return PlayerLoop.Log.Where(line => line.StartsWith(key)).Select(line => float.Parse(line.Substring(key.Length))).ToArray();
	}

	[Fact]
	public void FlightAndDelayWindowsSlideFromTheTopQuarterToTheBottomAsCatchesGrow()
	{
		// The 1000-wide catcher catches every ball, so the level wins with 3 stars. Each window is
		// a quarter of its range, 0.125 of 0.5. The first flight falls in the top quarter,
		// 1.375–1.5, and the fifth near the bottom, 1.015–1.14. Delays behave alike, and at least
		// six of them are logged.
		OpenCatch(5, 1000);
		Assert.True(Scene.Until(() => GameObject.Find("MENU-WIN(Clone)") != null, 20));
		float[] fly = Logged("flyTime="), delay = Logged("delay=");
		Assert.Equal(5, fly.Length);
		Assert.InRange(fly[0], 1.375f, 1.5f);
		Assert.InRange(fly[4], 1.015f, 1.14f);
		Assert.InRange(delay[0], 2.375f, 2.5f);
		Assert.InRange(delay[5], 2.015f, 2.14f);
		Assert.Equal(3, ACCOUNT.GetStars("scene-3"));
	}

	// GameRace: rocks start about x 0, just above the racer, and grow wide on their way down.

	static void OpenRace(int lives)
	{
		// The race lasts 4 s at speed 200, with one rock a second starting at (0, -90), just above
		// the racer at y -100. Each key moves the racer 200 over 0.1 s.
		Open<GameRace>("scene-10", (root, game) =>
		{
			game.racerName = "racer";
			game.raceTime = 4;
			game.raceSpeed = 200;
			game.obstaclePeriod = 1;
			game.lifeCountMax = lives;
			game.obstacleStartPos = new Vector3(0, -90, 0);
			game.crashAudio = Scene.Clip("crash", 0.5f);
			GameObject rock = Scene.Obj("rock", root, 0, 5000);
			rock.AddComponent<BoxCollider>().size = new Vector3(6000, 100, 1);
			game.obstaclesProtos = new[] { rock };
			GameObject racer = Scene.Obj("racer", root, 0, -100);
			racer.AddComponent<SphereCollider>().radius = 50;
			GameItemsCatch_Jumper jumper = racer.AddComponent<GameItemsCatch_Jumper>();
			jumper.dv = Vector3.right * 200;
			jumper.time = 0.1f;
		});
	}

	[Fact]
	public void RacerHitOnceThenSteeredAsideWinsWithTwoStars()
	{
		OpenRace(3);
		// The first rock hits the racer while it stands at x 0, leaving life 2 of 3. Two right
		// presses move it to 400, clear of later rocks. The win shows SCALE at the raceTime of 4
		// and gives 2 stars for one mistake.
		Assert.True(Scene.Until(() => Scene.Logged("crash: life=2"), 2));
		Press(true, true);
		Press(true, true);
		Assert.Equal(400, X("racer"), 3);
		Assert.True(Scene.Until(() => GameObject.Find("MENU-WIN(Clone)") != null, 4));
		Assert.False(Scene.Logged("crash: life=1"));
		Assert.Equal(4f, Count("SCALE"));
		AssertResult("MENU-WIN(Clone)", "scene-10", 2, "ошибки: 1");
	}

	[Fact]
	public void RacerLeftInTheWayFailsOnceTheCrashSoundEnds()
	{
		// With 2 lives, the crash that reaches life 0 fails the level only once the 0.5 s crash
		// clip ends. The fail menu is absent 0.4 s later and present 0.6 s later.
		OpenRace(2);
		Assert.True(Scene.Until(() => Scene.Logged("crash: life=0"), 3));
		PlayerLoop.Run(0.4f);
		Assert.Null(GameObject.Find("MENU-FAIL(Clone)"));
		PlayerLoop.Run(0.2f);
		AssertResult("MENU-FAIL(Clone)", "scene-10", 0, "");
		Assert.Equal(1f, Count("PROGRESS"));
	}

	[Fact]
	public void RockReportsOnceWhenItReachesTheRacersHeightThenFadesOutInFront()
	{
		Scene.Camera();
		GameObject racer = Scene.Obj("racer", null, 0, -100);
		GameObject rock = Scene.Obj("rock", null, 20, 0);
		Renderer look = rock.AddComponent<MeshRenderer>();
		List<float> reports = new List<float>();
		// The callback records the rock's y when it gets the rock's own instance id, and 1 for any
		// other id.
		rock.AddComponent<GameRace_Item>().Init(192, racer, id => reports.Add(id == rock.GetInstanceID() ? rock.transform.localPosition.y : 1));
		Assert.True(Scene.Until(() => reports.Count > 0, 2));
		// The one report comes when the rock is down to roughly the racer's height, y between -115
		// and -100. 0.2 s later the rock is at z -5 and partly transparent, and within a second it
		// is destroyed.
		Assert.InRange(reports[0], -115, -100);
		PlayerLoop.Run(0.2f);
		Assert.Equal(-5, rock.transform.position.z);
		Assert.InRange(look.material.color.a, 0.05f, 0.8f);
		Assert.True(Scene.Until(() => rock == null, 1));
		Assert.Single(reports);
	}

	// GameStonefall: stones fall from x -200, 0 or 200 onto the place below; the walker starts at 0
	// and steps onto the stone's place or to the third place.

	static void OpenStonefall()
	{
		// Stones fall from three sources onto three places. The walker is built at x 300 yet is
		// asserted at 0, so the game places it itself. Two stone and two explosion objects are
		// prepared, three rounds win, and two hits fail.
		Open<GameStonefall>("scene-11", (root, game) =>
		{
			game.sourcePoints = new[] { new Vector2(-200, 300), new Vector2(0, 300), new Vector2(200, 300) };
			game.placePoints = new[] { new Vector2(-200, -250), new Vector2(0, -250), new Vector2(200, -250) };
			game.countMax = 3;
			game.failCountMax = 2;
			game.itemFlyTimeMin = 1;
			game.itemFlyTimeMax = 1.5f;
			game.walkerMoveTime = 0.2f;
			Animation walk = Scene.Obj("WALKER", root, 300).AddComponent<Animation>();
			walk.clip = Scene.Anim("walk");
			walk.AddClip(walk.clip, "walk");
			GameObject items = Scene.Obj("ITEMS", root), explosions = Scene.Obj("EXPLOSIONS", root);
			for (int i = 1; i <= 2; i++)
			{
				Scene.Obj("stone-" + i, items, 0, 1000, 40).SetActive(false);
				Scene.Obj("explosion-" + i, explosions).AddComponent<ObjectExplosion>().clip = Scene.Anim("boom");
			}
		});
	}

	static void Stone(bool dodge, bool keys)
	{
		float round = Count("PROGRESS");
		// Reads the falling stone and picks either its place or, when dodging, the place that is
		// neither the stone's nor the walker's. For example, a stone at 0 with the walker at 0
		// gives -200. The walker then steps there in up to three presses, the round is waited for,
		// and the matching explosion must sit at the stone's place.
		GameObject stone = Flying("stone-1", "stone-2");
		float place = stone.transform.position.x, walker = X("WALKER");
		float target = !dodge ? place : new[] { -200f, 0, 200 }.First(x => Math.Abs(x - place) > 1 && Math.Abs(x - walker) > 1);
		for (int i = 0; i < 3 && Math.Abs(target - X("WALKER")) > 1; i++)
			Press(target > X("WALKER"), keys);
		Assert.Equal(target, X("WALKER"), 1);
		Assert.True(Scene.Until(() => Count("PROGRESS") > round, 2));
		Assert.Equal(place, Scene.Child("EXPLOSIONS", stone.name.Replace("stone", "explosion")).transform.position.x);
	}

	[Fact]
	public void WalkerSteeredByTheButtonsWinsAtCountMaxWithAStarLessPerHit()
	{
		// One hit leaves the fail bar at 1 and plays a boom. Two dodges after it win with 2 stars.
		OpenStonefall();
		Stone(false, false);
		Assert.Equal(1f, Count("PROGRESS-FAIL"));
		Assert.Contains(GameObject.Find("EXPLOSIONS").GetComponentsInChildren<Animation>(true), anim => anim.IsPlaying("boom"));
		Stone(true, false);
		Stone(true, false);
		AssertResult("MENU-WIN(Clone)", "scene-11", 2, "ошибки: 1");
	}

	[Fact]
	public void StonesOnTheWalkersPlaceFailAtTheLimit()
	{
		OpenStonefall();
		// Standing under two stones with failCountMax 2 empties the fail bar and fails the level.
		Stone(false, true);
		Stone(false, true);
		Assert.Equal(0f, Count("PROGRESS-FAIL"));
		AssertResult("MENU-FAIL(Clone)", "scene-11", 0, "");
	}

	[Fact]
	public void WalkerStepsOnePlacePerPressNoneWhileMovingAndStopsAtTheEdge()
	{
		OpenStonefall();
		Assert.Equal(0, X("WALKER"));
		// The second key arrives during the first 0.2 s step and is dropped, so the walker ends
		// one place over at 200. A right tap at that edge does nothing, and a left key brings it
		// back to 0.
		PlayerLoop.KeyDown(KeyCode.RightArrow);
		PlayerLoop.Step();
		PlayerLoop.KeyDown(KeyCode.RightArrow);
		PlayerLoop.Step();
		PlayerLoop.Run(0.3f);
		Assert.Equal(200, X("WALKER"));
		Press(true, false);
		Assert.Equal(200, X("WALKER"));
		Press(false, true);
		Assert.Equal(0, X("WALKER"));
	}
}
