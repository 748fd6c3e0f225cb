/*
 * Plays four tap games through PlayerLoop in hand-built scenes and checks counting, stars, result
 * text and fail menus. Open installs a SceneBuilder that adds a component of type T to a root
 * named after the scene and lets a build delegate fill that root. It then starts the level and
 * returns the component. Shared helpers read the win menu's stars and result text. Per-game
 * helpers find the current round and answer or steer it the way a player would. The static pointer
 * field carries the touch position from one Swipe call to the next within a test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TapGamesTests
{
	public TapGamesTests()
	{
		Scene.Reset();
	}

	static T Open<T>(string levelId, Action<GameObject, T> build) where T : Game
	{
		// game is captured by the builder closure and is only assigned when Scene.StartLevel
		// builds the scene.
		T game = null;
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			game = root.AddComponent<T>();
			build(root, game);
		};
		Scene.StartLevel(levelId);
		return game;
	}

	static void AssertStars(int stars, string objName = "MENU-WIN(Clone)")
	{
		// Stars up to the given count must be full and the rest empty. For example, stars = 2
		// expects star-1 and star-2 full and star-3 empty. Mid-game checks pass INTERFACE instead
		// of the cloned win menu.
		for (int i = 1; i <= 3; i++)
			Assert.Equal(i <= stars ? "star-full.png" : "star-empty.png", Scene.Child(objName, "star-" + i).GetComponent<SpriteTextureMap2D>().pictureName);
	}

	static string Result()
	{
		return Scene.Child("MENU-WIN(Clone)", "txt-result").GetComponent<ObjectText>().txt;
	}

	static void Build(GameObject root, string name, float x, float y, float size)
	{
		Scene.Obj(name, root, x, y, size).AddComponent<BoxCollider>();
	}

	// GameMathSumm

	static void BuildMath(GameObject root, GameMathSumm game)
	{
		// Only one name carries .png, yet the tests expect every shown picture to end in .png.
		game.itemPicNames = new[] { "apple", "pear.png", "plum" };
		game.onCorrectAudio = Scene.Clip("right", 0.5f);
		game.onWrongAudio = Scene.Clip("wrong", 0.5f);
		// Prototype n holds n+1 items spaced 60 apart, so setProtos[2] shows a set of three
		// pictures. Prototypes sit at y 2000, away from the places.
		game.setProtos = new GameObject[4];
		for (int n = 0; n < 4; n++)
		{
			game.setProtos[n] = Scene.Obj("set-" + n, root, 0, 2000);
			for (int i = 0; i <= n; i++)
				Scene.Obj("item", game.setProtos[n], 60 * i).AddComponent<SpriteTextureMap2D>();
		}
		GameObject places = Scene.Obj("PLACES", root);
		// Places are created from 3 down to 1 at x 300, 0 and -300. Tests find them by name only.
		for (int i = 3; i >= 1; i--)
			Scene.Obj("place-" + i, places, 300 * i - 600, 100);
		Scene.Obj("PROGRESS", root, 0, -300).AddComponent<ProgressBar>();
		Build(root, "button-yes", -150, -150, 100);
		Build(root, "button-no", 150, -150, 100);
	}

	static string[] Pics(int place)
	{
		// A place's set is its first child.
		Transform set = GameObject.Find("place-" + place).transform.GetChild(0);
		// Names are sorted so two sets with the same pictures compare equal in any order.
		return Enumerable.Range(0, set.childCount).Select(i => set.GetChild(i).GetComponent<SpriteTextureMap2D>().pictureName).OrderBy(s => s).ToArray();
	}

	static void Answer(bool right, float wait = 0.6f)
	{
		// The sum is shown when places 1 and 2 together hold exactly the pictures of place 3. For
		// example, with no sum shown and right false, the helper taps yes, which is a wrong
		// answer.
		bool sumShown = Pics(1).Concat(Pics(2)).OrderBy(s => s).SequenceEqual(Pics(3));
		PlayerLoop.Tap(GameObject.Find(sumShown == right ? "button-yes" : "button-no"));
		PlayerLoop.Run(wait);
	}

	[Fact]
	public void MathSummFifteenRightAnswersWinWithThreeStars()
	{
		Open<GameMathSumm>("scene-6", BuildMath);
		ProgressBar bar = GameObject.Find("PROGRESS").GetComponent<ProgressBar>();
		// The first answer waits 0, so the yes and no taps right after it fall in the same round.
		// The bar stays at 1 until the 0.6 s pause lets the next round start.
		Answer(true, 0);
		PlayerLoop.Tap(GameObject.Find("button-yes"));
		PlayerLoop.Tap(GameObject.Find("button-no"));
		Assert.Equal(1, bar.count);
		PlayerLoop.Run(0.6f);
		// Fourteen more correct answers bring the bar to 15 with no crosses.
		for (int i = 1; i < 15; i++)
			Answer(true);
		Assert.Equal(15, bar.count);
		Assert.Empty(bar.crosses);
		PlayerLoop.Run(0.5f);
		AssertStars(3);
		Assert.Equal("ошибки: нет", Result());
	}

	[Fact]
	public void MathSummWrongAnswersCostStarsAndFiveFail()
	{
		Open<GameMathSumm>("scene-6", BuildMath);
		Answer(true);
		// After one right answer, wrong answers drop the interface stars to 2 and then hold at 1.
		// The fifth wrong answer opens the fail menu, leaves crosses 1 to 5 and saves no stars.
		foreach (int s in new[] { 2, 1, 1, 1 })
		{
			Answer(false);
			AssertStars(s, "INTERFACE");
		}
		Assert.Null(GameObject.Find("MENU-FAIL(Clone)"));
		Answer(false);
		Assert.NotNull(GameObject.Find("MENU-FAIL(Clone)"));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, GameObject.Find("PROGRESS").GetComponent<ProgressBar>().crosses);
		Assert.Equal(0, ACCOUNT.GetStars("scene-6"));
	}

	[Fact]
	public void MathSummWrongLastAnswerStillWinsByMistakes()
	{
		Open<GameMathSumm>("scene-6", BuildMath);
		for (int i = 0; i < 14; i++)
			Answer(true);
		// A wrong fifteenth answer still ends in a win, and one mistake gives two stars.
		Answer(false);
		PlayerLoop.Run(1);
		AssertStars(2);
		Assert.Equal("ошибки: 1", Result());
	}

	[Fact]
	public void MathSummEachRoundWaitsForTheStartRoundMessage()
	{
		Open<GameMathSumm>("scene-6", (root, game) =>
		{
			BuildMath(root, game);
			// With messageToStartRound set, answers before the bell's GO don't move the bar. After
			// each GO only the first answer counts, so right, right, wrong after one bell leave
			// the count at 1.
			game.messageToStartRound = "GO";
			GameObject bell = Scene.Obj("bell", root, 0, 300, 80);
			bell.AddComponent<BoxCollider>();
			bell.AddComponent<TouchObject>().onTapMessage = "GO";
		});
		ProgressBar bar = GameObject.Find("PROGRESS").GetComponent<ProgressBar>();
		Answer(false);
		Assert.Equal(0, bar.count);
		PlayerLoop.Tap(GameObject.Find("bell"));
		Answer(true);
		Answer(true);
		Answer(false);
		Assert.Equal(1, bar.count);
		PlayerLoop.Tap(GameObject.Find("bell"));
		Answer(true);
		Assert.Equal(2, bar.count);
	}

	[Fact]
	public void MathSummSetsShowOneKindOfPngPicturePerAddend()
	{
		GameMathSumm game = Open<GameMathSumm>("scene-6", BuildMath);
		for (int i = 0; i < 10; i++)
		{
			// Each addend set must use a single picture, and all three places must show names
			// ending in .png.
			foreach (int place in new[] { 1, 2 })
				Assert.Single(Pics(place).Distinct());
			Assert.All(Pics(1).Concat(Pics(2)).Concat(Pics(3)), p => Assert.Matches(@"^(apple|pear|plum)\.png$", p));
			Answer(true);
		}
		// getStrs returns the entries of the first list that are absent from the second, and null
		// when none remain.
		Assert.Equal(new[] { "pear.png" }, game.getStrs(game.itemPicNames, new[] { "apple", "plum" }));
		Assert.Null(game.getStrs(game.itemPicNames, game.itemPicNames));
	}

	// GameFallSorting

	static void BuildFall(GameObject root, GameFallSorting game)
	{
		game.itemsContainer = "ITEMS";
		// Equal timeMin and timeMax give every book the same fall time of 1. A short
		// nextRoundDelay keeps Sort's waits brief.
		game.timeMin = game.timeMax = 1;
		game.nextRoundDelay = 0.2f;
		GameObject items = Scene.Obj("ITEMS", root);
		// Items sit at x -300, 0 and 300, which are columns 0, 1 and 2.
		for (int i = 0; i < 3; i++)
			Scene.Obj("item-" + i, items, 300 * i - 300, -250, 80);
		Scene.Obj("BOOK", root, 0, -200);
		Scene.Obj("READER", root, 150, -320);
		Build(root, "button-left", -450, -300, 80);
		Build(root, "button-right", 450, -300, 80);
		Scene.Obj("PROGRESS", root, 0, 330).AddComponent<ProgressBar>();
	}

	static int Falling()
	{
		// Returns the index of the first item below y 480, or -1 when none is.
		return Enumerable.Range(0, 3).FirstOrDefault(i => GameObject.Find("item-" + i).transform.position.y < 480, -1);
	}

	/// <summary>Moves the next book (none, buttons, keys) until it lands; returns its own and start column.</summary>
	static int[] Sort(string how)
	{
		Assert.True(Scene.Until(() => Falling() >= 0));
		int item = Falling();
		Transform t = GameObject.Find("item-" + item).transform;
		// Converts x to a column: -300 gives 0, 0 gives 1 and 300 gives 2.
		int start = Mathf.RoundToInt(t.position.x / 300) + 1;
		// Unless how is none, the loop steers one press per frame until x reaches the book's own
		// column, 300*item-300. It then waits until no item is below 480.
		for (float dx; how != "none" && (dx = 300 * item - 300 - t.position.x) != 0; PlayerLoop.Step())
		{
			if (how == "keys")
				PlayerLoop.KeyDown(dx < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
			else
				PlayerLoop.Tap(GameObject.Find(dx < 0 ? "button-left" : "button-right"));
		}
		Assert.True(Scene.Until(() => Falling() < 0));
		return new[] { item, start };
	}

	[Fact]
	public void FallSortingBooksSortedToTheirColumnsWinWithStarsByMistakes()
	{
		Open<GameFallSorting>("scene-7", (root, game) => { BuildFall(root, game); game.countMax = 4; });
		ProgressBar bar = GameObject.Find("PROGRESS").GetComponent<ProgressBar>();
		// An unsteered book stays in its start column, which the next test shows is never its own.
		// This gives a cross at index 0, sets progressValue to countMax and hides BOOK.
		Sort("none");
		Assert.Equal(new[] { 0 }, bar.crosses);
		Assert.Equal(4, GameObject.Find("INTERFACE").GetComponent<Interface>().progressValue);
		Assert.Null(GameObject.Find("BOOK"));
		int column = Sort("buttons")[0];
		// A sorted book brings BOOK back at that column's x, and READER follows it there within
		// 0.5 s.
		Assert.Equal(300 * column - 300, GameObject.Find("BOOK").transform.position.x);
		PlayerLoop.Run(0.5f);
		Assert.Equal(300 * column - 300, GameObject.Find("READER").transform.position.x, 1);
		Sort("buttons");
		Sort("keys");
		Assert.Equal(4, bar.count);
		// Four rounds with one mistake give two stars.
		PlayerLoop.Run(1.1f);
		AssertStars(2);
		Assert.Equal("ошибки: 1", Result());
	}

	[Fact]
	public void FallSortingBooksStartInEveryOtherColumnAndMistakesFail()
	{
		// A failCountMax of 30 lets 30 unsteered books fall before the fail menu. Across them, all
		// six own/start pairs of three distinct columns must appear.
		Open<GameFallSorting>("scene-7", (root, game) => { BuildFall(root, game); game.failCountMax = 30; });
		HashSet<string> starts = new HashSet<string>();
		for (int i = 0; i < 30; i++)
		{
			Assert.Null(GameObject.Find("MENU-FAIL(Clone)"));
			int[] round = Sort("none");
			Assert.NotEqual(round[0], round[1]);
			starts.Add(round[0] + ">" + round[1]);
		}
		Assert.Equal(6, starts.Count);
		Assert.Equal(Enumerable.Range(0, 30), GameObject.Find("PROGRESS").GetComponent<ProgressBar>().crosses);
		Assert.NotNull(GameObject.Find("MENU-FAIL(Clone)"));
		Assert.Equal(0, ACCOUNT.GetStars("scene-7"));
	}

	// GameHiddenObjects

	[Fact]
	public void HiddenObjectsWalkerTakesEveryTappedItemAndWins()
	{
		Open<GameHiddenObjects>("scene-5", (root, g) =>
		{
			g.walkerIdleClip = Scene.Anim("idle");
			g.walkerGoClip = Scene.Anim("go");
			g.walkerIdleClip.wrapMode = g.walkerGoClip.wrapMode = WrapMode.Loop;
			GameObject items = Scene.Obj("ITEMS", root), dots = Scene.Obj("PROGRESS", root);
			for (int i = 2; i >= 1; i--)
			{
				// Items are created 2 then 1, at x 300 and -300, each with a dot above.
				GameObject item = Scene.Obj("item-" + i, items, 600 * i - 900, 100, 80);
				item.AddComponent<MeshRenderer>();
				item.AddComponent<GameHiddenObjects_Item>().takeAnimationClip = Scene.Anim("take-" + i);
				Scene.Obj("dot-" + i, dots, 50 * i, 330).AddComponent<MeshRenderer>();
			}
			Scene.Obj("WALKER", root, 0, -200).AddComponent<Animation>();
		});
		Animation walker = GameObject.Find("WALKER").GetComponent<Animation>();
		Assert.True(walker.IsPlaying("idle"));
		// A tap starts go, with localScale.z at -1 toward item 1 on the left and 1 toward item 2.
		// At the item's x the take clip plays, and a second tap doesn't interrupt it. After a
		// second, idle resumes and the item and its dot reach alpha 0.
		foreach (int i in new[] { 1, 2 })
		{
			GameObject item = GameObject.Find("item-" + i);
			PlayerLoop.Tap(item);
			Assert.True(walker.IsPlaying("go"));
			Assert.Equal(i == 1 ? -1 : 1, walker.transform.localScale.z);
			Assert.True(Scene.Until(() => walker.IsPlaying("take-" + i)));
			Assert.Equal(item.transform.position.x, walker.transform.position.x, 1);
			PlayerLoop.Tap(item);
			Assert.True(walker.IsPlaying("take-" + i));
			PlayerLoop.Run(1);
			Assert.True(walker.IsPlaying("idle"));
			Assert.Equal(0, item.GetComponent<Renderer>().material.color.a);
			Assert.Equal(0, GameObject.Find("dot-" + i).GetComponent<Renderer>().material.color.a);
			Assert.Null(GameObject.Find("MENU-WIN(Clone)"));
		}
		// The win menu appears only after both items, with three stars and a time result.
		PlayerLoop.Run(1);
		AssertStars(3);
		Assert.StartsWith("время: ", Result());
	}

	// GameSawTree

	static void BuildSaw(GameObject root, GameSawTree game)
	{
		game.reactorsNames = new[] { "TREE" };
		game.workSounds = new[] { Scene.Clip("saw-1", 0.2f), Scene.Clip("saw-2", 0.2f) };
		game.countMax = 2;
		GameObject worker = Scene.Obj("WORKER", root, 0, 0, 200);
		worker.AddComponent<BoxCollider>();
		Animation saw = worker.AddComponent<Animation>();
		// Clips are registered by name so At and IsPlaying can find them.
		saw.AddClip(Scene.Anim("saw"), "saw");
		saw.clip = saw.GetClip("saw");
		Scene.Obj("dust", Scene.Obj("OPILKI", root, 0, -100).AddComponent<ObjectParticle>().gameObject).AddComponent<MeshRenderer>();
		GameObject tree = Scene.Obj("TREE", root, 300, 0, 200);
		AnimationClip[] treeClips = { Scene.Anim("falling"), Scene.Anim("fallen") };
		Animation treeAnim = tree.AddComponent<Animation>();
		foreach (AnimationClip clip in treeClips)
			treeAnim.AddClip(clip, clip.name);
		tree.AddComponent<ObjectAnimationPlayer>().clips = treeClips;
	}

	/// <summary>
	/// Set by each PointerDown and moved by Swipe. Because it is static, every test assigns it
	/// before swiping.
	/// </summary>
	static Vector2 pointer;

	static void Swipe(float dx, int frames = 1)
	{
		// One pointer move and one Step for each frame.
		for (int i = 0; i < frames; i++)
		{
			pointer.x += dx;
			PlayerLoop.PointerMove(pointer);
			PlayerLoop.Step();
		}
	}

	static float At(string obj, string clip)
	{
		return GameObject.Find(obj).GetComponent<Animation>()[clip].time;
	}

	[Fact]
	public void SawTreeSwipesOnTheWorkerSawUntilTheTreeFallsAndWin()
	{
		Open<GameSawTree>("scene-9", BuildSaw);
		GameObject dust = Scene.Child("OPILKI", "dust");
		PlayerLoop.PointerDown(pointer = PlayerLoop.ScreenPoint(GameObject.Find("WORKER")));
		PlayerLoop.Step();
		// Five 30-pixel moves take the saw clip to 0.5, so 30 pixels is 0.1. A still frame hides
		// the dust. Three moves back leave 0.2, and the tree's falling clip has advanced.
		Swipe(30, 5);
		Assert.True(dust.activeSelf);
		Assert.Equal(0.5f, At("WORKER", "saw"), 3);
		Swipe(0);
		Assert.False(dust.activeSelf);
		Swipe(-30, 3);
		Assert.Equal(0.2f, At("WORKER", "saw"), 3);
		Assert.True(At("TREE", "falling") > 0);
		PlayerLoop.PointerUp();
		PlayerLoop.Step();
		Assert.False(dust.activeSelf);
		float felled = At("TREE", "falling");
		// A press away from the worker must move neither the tree nor the dust.
		PlayerLoop.PointerDown(pointer = new Vector2(900, 100));
		Swipe(30, 5);
		Assert.Equal(felled, At("TREE", "falling"));
		Assert.False(dust.activeSelf);
		PlayerLoop.PointerUp();
		PlayerLoop.Step();
		PlayerLoop.PointerDown(pointer = PlayerLoop.ScreenPoint(GameObject.Find("WORKER")));
		PlayerLoop.Step();
		// Saws back and forth, for at most 20 cycles, until the tree's player leaves index 0.
		for (int i = 0; i < 20 && GameObject.Find("TREE").GetComponent<ObjectAnimationPlayer>().GetPlayingIndex() == 0; i++)
		{
			Swipe(30, 10);
			Swipe(-30, 10);
		}
		Assert.True(GameObject.Find("TREE").GetComponent<Animation>().IsPlaying("fallen"));
		Assert.False(dust.activeSelf);
		PlayerLoop.Run(0.5f);
		// Stars are saved only between 0.5 s and 2.1 s after the fall: one star.
		Assert.Equal(0, ACCOUNT.GetStars("scene-9"));
		PlayerLoop.Run(1.6f);
		Assert.Equal(1, ACCOUNT.GetStars("scene-9"));
		AssertStars(1);
	}

	[Fact]
	public void SawTreeCountsOnlyStrokesInsideTheClip()
	{
		Open<GameSawTree>("scene-9", BuildSaw);
		PlayerLoop.PointerDown(pointer = PlayerLoop.ScreenPoint(GameObject.Find("WORKER")));
		PlayerLoop.Step();
		// At 0.1 per 30 pixels, the 0.9 matches the 300 move reaching 1.0 and one 30 back. This
		// holds only if the -30 at the start and the 600 move past the end change nothing. The
		// tree moves only from the next stroke on.
		Swipe(-30);
		Swipe(600);
		Swipe(300);
		Swipe(-30);
		Assert.Equal(0.9f, At("WORKER", "saw"), 3);
		Assert.Equal(0, At("TREE", "falling"));
		Swipe(-30);
		Assert.Equal(0.025f, At("TREE", "falling"), 4);
	}
}
