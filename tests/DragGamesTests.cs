/*
 * Tests the drag mini-games in simulated time, plus MatrixObjs and WordMixer on their own.
 * Level<T> installs a builder that adds a camera, a root with the game component and the PROGRESS
 * and PROGRESS-FAIL bars. Each test then adds that game's objects before Scene.StartLevel loads
 * the level, and Find searches under the root the builder sets. Tests drag and tap pieces, then
 * check the bar counts, the star sprites, the win menu's text and the stars ACCOUNT stored.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DragGamesTests
{
	static GameObject root;

	public DragGamesTests()
	{
		Scene.Reset();
	}

	static void Level<T>(string id, Action<T, GameObject> build) where T : Game
	{
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			root = Scene.Obj(name, null);
			T game = root.AddComponent<T>();
			Scene.Obj("PROGRESS", root).AddComponent<ProgressBar>();
			Scene.Obj("PROGRESS-FAIL", root).AddComponent<ProgressBar>();
			build(game, root);
		};
		Scene.StartLevel(id);
	}

	static GameObject Find(string name, string parent = null)
	{
		// With a parent name, the parent is found under root first and the name is searched under
		// it, so Find("pic", "target-2") gets that target's own pic.
		return ObjBase.findWithNameDeep(parent == null ? root : Find(parent), name);
	}

	static float Count(string bar)
	{
		return Find(bar).GetComponent<ProgressBar>().count;
	}

	static int Stars()
	{
		// Counts how many of star-1 to star-3 under INTERFACE show star-full.png.
		return Enumerable.Range(1, 3).Count(i => Find("star-" + i, "INTERFACE").GetComponent<SpriteTextureMap2D>().pictureName == "star-full.png");
	}

	static string Result()
	{
		return Find("txt-result", "MENU-WIN(Clone)").GetComponent<ObjectText>().txt;
	}

	static void Drag(GameObject obj, Vector3 to)
	{
		// The press is held for two 60 Hz frames before the pointer jumps to the target's screen
		// point; the final half second lets the drop finish before any checks.
		PlayerLoop.PointerDown(PlayerLoop.ScreenPoint(obj));
		PlayerLoop.Run(2 / 60f);
		PlayerLoop.PointerMove(Camera.main.WorldToScreenPoint(to));
		PlayerLoop.Step();
		PlayerLoop.PointerUp();
		PlayerLoop.Run(0.5f);
	}

	static void Item(GameObject items, int i)
	{
		// Holder i sits at x = 150i - 375 (-225, -75, 75, 225 for 1 to 4) on y = -200, with the
		// item as its child.
		Scene.Obj("item-" + i, Scene.Obj("holder-" + i, items, 150 * i - 375, -200), 0, 0, 80);
	}

	static void Assemble(GameAssemble g, GameObject r)
	{
		g.onOkAudios = g.onNoAudios = new AudioClip[0];
		GameObject targets = Scene.Obj("ASSEMBLED", r), items = Scene.Obj("ITEMS", r);
		for (int i = 1; i <= 4; i++)
		{
			Scene.Obj("pic", Scene.Obj("target-" + i, targets, 150 * i - 375, 200)).AddComponent<MeshRenderer>();
			Item(items, i);
		}
	}

	[Fact]
	public void AssembleEachItemOnItsOwnTargetWinsWithThreeStars()
	{
		Level<GameAssemble>("scene-9", Assemble);
		Assert.NotEqual("holder-1", Find("item-1").transform.parent.name);
		for (int i = 1; i <= 4; i++)
		{
			Assert.False(Find("pic", "target-" + i).activeSelf);
			Drag(Find("item-" + i), Find("target-" + i).transform.position);
			Assert.True(Find("pic", "target-" + i).activeSelf);
		}
		Assert.Equal(4, Count("PROGRESS"));
		PlayerLoop.Run(2.1f);
		Assert.Equal(3, ACCOUNT.GetStars("scene-9"));
		Assert.Equal("ошибки: нет", Result());
	}

	[Fact]
	public void AssembleFarDropsAreMistakesLoweringStarsUntilTheFailMenu()
	{
		Level<GameAssemble>("scene-9", Assemble);
		GameObject item = Find("item-1");
		// Stars expected after 1 to 5 mistakes; PROGRESS-FAIL counts down from 5, and a bare tap
		// counts as a mistake just as a wrong drop does.
		int[] stars = { 2, 1, 1, 1, 0 };
		for (int n = 1; n <= 5; n++)
		{
			Assert.Null(Find("MENU-FAIL(Clone)"));
			if (n == 1)
				PlayerLoop.Tap(item);
			else
				Drag(item, Find("target-2").transform.position);
			PlayerLoop.Run(0.5f);
			Assert.Equal(5 - n, Count("PROGRESS-FAIL"));
			Assert.Equal(5 - n, Count("progress"));
			Assert.Equal(stars[n - 1], Stars());
			Assert.True(item.activeSelf);
		}
		Assert.NotNull(Find("MENU-FAIL(Clone)"));
		Assert.False(Find("pic", "target-1").activeSelf);
	}

	static Action<GameHairsSelect, GameObject> Hairs(int maxRounds, int failCountMax)
	{
		return (g, r) =>
		{
			g.requestAudios = g.onOkAudios = g.onNoAudios = new AudioClip[0];
			g.maxRounds = maxRounds;
			g.failCountMax = failCountMax;
			g.animatorName = "pers";
			Scene.Obj("pers", r).AddComponent<Animation>();
			GameObject hairs = Scene.Obj("HAIRS", r), contours = Scene.Obj("CONTOURS", r), items = Scene.Obj("ITEMS", r);
			for (int i = 1; i <= 4; i++)
			{
				Scene.Obj("hair-" + i, hairs, 0, 200);
				Scene.Obj("contour-" + i, contours, 0, 200);
				Item(items, i);
			}
		};
	}

	static int Contour()
	{
		// Index of the first active contour, 0 while none is shown.
		Func<int> shown = () => Enumerable.Range(1, 4).FirstOrDefault(i => Find("contour-" + i).activeSelf);
		Assert.True(Scene.Until(() => shown() > 0));
		return shown();
	}

	static void Put(int item, int contour)
	{
		Drag(Find("item-" + item), Find("contour-" + contour).transform.position);
	}

	[Fact]
	public void HairsMatchingItemScoresRoundsUntilWinWithStarsByMistakes()
	{
		Level("scene-1", Hairs(3, 5));
		int c = Contour();
		Assert.NotEqual(4, c);
		// c % 3 + 1 is never c: 1 gives 2, 2 gives 3, 3 gives 1, and c is not 4 in the first
		// round.
		Put(c % 3 + 1, c);
		Assert.Equal(4, Count("PROGRESS-FAIL"));
		Assert.False(Find("hair-" + c).activeSelf);
		Put(c, c);
		Assert.True(Find("hair-" + c).activeSelf);
		PlayerLoop.Run(0.6f);
		Assert.Equal(2, Count("PROGRESS"));
		Assert.Equal(4, Contour());
		Put(4, 4);
		PlayerLoop.Run(2.1f);
		Assert.Equal(2, ACCOUNT.GetStars("scene-1"));
		Assert.Equal("ошибки: 1", Result());
	}

	[Fact]
	public void HairsWrongItemsLowerStarsAndFailCountMaxFails()
	{
		Level("scene-1", Hairs(3, 3));
		int c = Contour();
		for (int n = 1; n <= 3; n++)
		{
			Assert.Null(Find("MENU-FAIL(Clone)"));
			// (c + n - 1) % 4 + 1 walks the other three items: for c = 2 it gives 3, 4, 1.
			Put((c + n - 1) % 4 + 1, c);
			Assert.Equal(3 - n, Count("PROGRESS-FAIL"));
			// With failCountMax 3 each mistake costs a star (2, 1, 0), and the third one opens the
			// fail menu.
			Assert.Equal(new[] { 2, 1, 0 }[n - 1], Stars());
		}
		Assert.NotNull(Find("MENU-FAIL(Clone)"));
	}

	static Action<GameWordAssemble, GameObject> Word(params string[] words)
	{
		return (g, r) =>
		{
			g.words = words;
			g.fontMaterial = new Material((Shader)null) { mainTexture = new Texture2D(8, 8) };
			g.patchProto = Scene.Obj("patch", null, 0, -1000, 40);
			g.patchProto.AddComponent<BoxCollider>();
			Scene.Obj("WORD", r, 0, 150);
		};
	}

	static string Patches(string word, bool solve)
	{
		// Active patches under WORD, left to right by base x; letter reads each patch's text.
		Func<ObjectDrag[]> get = () => Find("WORD").GetComponentsInChildren<ObjectDrag>(false).OrderBy(d => d.getBasePosition().x).ToArray();
		Func<ObjectDrag, string> letter = d => d.GetComponent<ObjectInfo>().txt_rus;
		for (int t = 0; solve && t < 3; t++)
		{
			// The patch whose letter comes t-th in the word is dropped on the patch at slot t to
			// swap them; slots that are already right are left alone.
			ObjectDrag want = get().OrderBy(d => word.IndexOf(letter(d))).ElementAt(t);
			if (want != get()[t])
				Drag(want.gameObject, get()[t].transform.position);
		}
		return string.Concat(get().Select(letter));
	}

	[Fact]
	public void WordSwappingPatchesReadsEachWordThenWins()
	{
		Level("scene-12", Word("ПЛАНЕТЫ", "СПУТНИК"));
		PlayerLoop.Run(0.6f);
		string mixed = Patches("ПЛАНЕТЫ", false);
		// Only three letters of the word become patches, and they start out of word order.
		Assert.Equal(3, mixed.Length);
		Assert.NotEqual(string.Concat(mixed.OrderBy(c => "ПЛАНЕТЫ".IndexOf(c))), mixed);
		Patches("ПЛАНЕТЫ", true);
		PlayerLoop.Run(1.1f);
		Assert.Equal(2, Count("PROGRESS"));
		Assert.Equal(new Vector3(0, 150, 0), Find("WORD").transform.localPosition);
		Assert.Null(Find("MENU-WIN(Clone)"));
		Patches("СПУТНИК", true);
		PlayerLoop.Run(1.1f);
		Assert.Equal(3, ACCOUNT.GetStars("scene-12"));
		Assert.StartsWith("время: ", Result());
	}

	[Fact]
	public void WordTooShortForMixCountLogsTheError()
	{
		Record.Exception(() => Level("scene-12", Word("ЛУНА")));
		Assert.True(Scene.Logged("WORD TOO SHORT!"));
	}

	[Fact]
	public void PuzzleHelperThenLegalDragsSolveAndFinishReportsFrozenTime()
	{
		Level<GamePyatnashki>("scene-3A", (g, r) =>
		{
			g.buttonFinishName = "button-finish";
			g.resultPictureName = "picture";
			Scene.Obj("picture", r).AddComponent<MeshRenderer>();
			Scene.Obj("button-finish", r, 350, -250, 100);
			for (int i = 0; i < 4; i++)
				Scene.Obj("tile-" + (i + 1), Find("PUZZLE") ?? Scene.Obj("PUZZLE", r, 120, -40), i % 2 * 100 - 50, 50 - i / 2 * 100, 100).AddComponent<MeshRenderer>();
		});
		GameObject help = Find("HELP-PUZZLE(Clone)");
		// The help clone holds tile-1 and animates it until the first tap, which hands tile-1 back
		// to PUZZLE and removes the help.
		Assert.Equal(help.transform, Find("tile-1").transform.parent);
		Assert.True(help.GetComponent<Animation>().isPlaying);
		PlayerLoop.Tap(Find("tile-1"));
		Assert.True(help == null);
		Assert.Equal("PUZZLE", Find("tile-1").transform.parent.name);

		ObjectDragAxis[] tiles = Find("PUZZLE").GetComponentsInChildren<ObjectDragAxis>(false);
		// Only active tiles are counted, so one of the four is out of play, leaving the gap.
		Assert.Equal(3, tiles.Length);
		ObjectDragAxis free = tiles.First(t => t.dragTo != Vector3.zero);
		Vector3 freeBase = free.getBasePosition();
		// A drag against the free direction and a drag only 0.4 of the way both leave the tile at
		// its base.
		Drag(free.gameObject, free.transform.position - free.dragTo);
		Drag(free.gameObject, free.transform.position + free.dragTo * 0.4f);
		Assert.Equal(freeBase, free.transform.localPosition);
		Assert.False(Find("button-finish").activeSelf);

		ObjectDragAxis last = null;
		for (int n = 0; n < 12 && !Find("button-finish").activeSelf; n++)
		{
			// Picks a movable tile other than the one just moved, so the gap doesn't bounce
			// between two tiles; each 0.6 drag lands a full step.
			last = tiles.First(t => t.dragTo != Vector3.zero && t != last);
			Vector3 to = last.transform.localPosition + last.dragTo;
			Drag(last.gameObject, last.transform.position + last.dragTo * 0.6f);
			Assert.Equal(to, last.transform.localPosition);
		}
		Assert.True(Find("button-finish").activeSelf);
		PlayerLoop.Run(30);
		Assert.Equal(0, Find("tile-1").GetComponent<Renderer>().material.color.a);
		Assert.Equal(1, Find("picture").GetComponent<Renderer>().material.color.a);
		Assert.Null(Find("MENU-WIN(Clone)"));
		PlayerLoop.Tap(Find("button-finish"));
		PlayerLoop.Run(1.1f);
		Assert.Equal(3, ACCOUNT.GetStars("scene-3A"));
		// A one-digit seconds count despite the 30 s wait shows the clock stopped when the puzzle
		// was solved.
		Assert.Matches("^время: [0-9] сек$", Result());
	}

	[Fact]
	public void MatrixFreeDirectionsPositionsAndSolvableRemix()
	{
		// Tiles 0 to 7 fill a 3 x 3 grid by rows, 100 apart, with rows going down as y falls; cell
		// (2, 2) is the gap.
		GameObject[] t = Enumerable.Range(0, 8).Select(i => Scene.Obj("t" + i, null, i % 3 * 100, -(i / 3) * 100)).ToArray();
		MatrixObjs m = new MatrixObjs(t);
		Assert.Equal(new Vector2(2, 1), m.GetPos(t[5]));
		// t5 at column 2, row 1 can move down into the gap, t7 right, and the centre t4 nowhere.
		Assert.Equal(new Vector2(0, -100), m.GetFreeDir(t[5]));
		Assert.Equal(new Vector2(100, 0), m.GetFreeDir(t[7]));
		Assert.Equal(Vector2.zero, m.GetFreeDir(t[4]));
		m.SetObject(2, 1, null);
		m.SetObject(2, 2, t[5]);
		Assert.Equal(new Vector2(0, 100), m.GetFreeDir(t[5]));
		Assert.Equal(new Vector2(100, 0), m.GetFreeDir(t[4]));
		Assert.Equal(Vector2.zero, m.GetFreeDir(t[7]));
		m.SetObject(2, 2, null);
		m.SetObject(2, 1, t[5]);

		m.Remix();
		int[] at = Enumerable.Repeat(8, 9).ToArray();
		for (int i = 0; i < 8; i++)
		{
			Vector2 p = m.GetPos(t[i]);
			Assert.Equal(new Vector3(p.x * 100, -p.y * 100, 0), t[i].transform.localPosition);
			at[(int)(p.y * 3 + p.x)] = i;
		}
		int inversions = Enumerable.Range(0, 9).Sum(a => Enumerable.Range(a + 1, 8 - a).Count(b => at[a] > at[b]));
		int blank = Array.IndexOf(at, 8);
		// Solvability check: inversion parity, with the gap counted as 8, must equal the parity of
		// the gap's distance from the bottom-right cell; for the gap at index 4 that distance is
		// 2, so inversions must be even.
		Assert.Equal(inversions % 2, (4 - blank % 3 - blank / 3) % 2);
		Assert.NotEqual(Enumerable.Range(0, 9), at);
	}

	[Fact]
	public void WordMixerGivesAnotherOrderOfTheSameLetters()
	{
		Assert.Equal("БА", WordMixer.Mix("АБ"));
		for (int i = 0; i < 20; i++)
		{
			string mixed = WordMixer.Mix("ПЛАНЕТЫ");
			Assert.NotEqual("ПЛАНЕТЫ", mixed);
			Assert.Equal("ПЛАНЕТЫ".OrderBy(c => c), mixed.OrderBy(c => c));
		}
	}
}
