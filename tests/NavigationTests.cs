/*
 * Drives the main menu and the level index through the test player loop and checks what each tap,
 * key and drag shows or loads. The constructor resets the engine and registers a scene builder, so
 * that loading "main" or "index" builds a small scene by hand. Helpers find objects by name, read
 * their text, picture or alpha, and turn the log lines that ask for a level load into scene names.
 * TapLoads is the main probe: it returns the scenes that asked to load after a tap, or "" if none
 * did.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NavigationTests
{
	public NavigationTests()
	{
		Scene.Reset();
		BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
		// Private statics keep their values between tests in one process, so reflection sets them
		// back before each test.
		typeof(GameMain).GetField("lastStartTime", flags).SetValue(null, -1f);
		typeof(GameMain).GetField("firstStart", flags).SetValue(null, true);
		typeof(GameIndex).GetField("firstStart", flags).SetValue(null, true);
		// "main" and "index" get their full layouts; any other scene name gets only a camera, so a
		// level that opens from a tap loads without content.
		PlayerLoop.SceneBuilder = name =>
		{
			if (name == "main")
				Scene.BuildMain();
			else if (name == "index")
				BuildIndex();
			else
				Scene.Camera();
		};
	}

	static void BuildIndex()
	{
		Scene.Camera();
		GameObject root = Scene.Obj("index", null);
		root.AddComponent<GameIndex>().interfaceOn = false;
		GameObject items = Scene.Obj("ITEMS", Scene.Obj("NAVIGATE", root));
		for (int i = 0; i < 8; i++)
		{
			// Lays the eight cells out in two rows of four: x is -300, -100, 100 or 300 and y is
			// 150 for the first four and -100 for the rest. For example, i = 5 gives (-100, -100).
			GameObject cell = Scene.Obj("level-" + (i + 1), items, 200 * (i % 4) - 300, i < 4 ? 150 : -100, 150);
			cell.AddComponent<BoxCollider>();
			Scene.Obj("txt-number", cell).AddComponent<ObjectText>();
			Scene.Obj("pic", cell).AddComponent<SpriteTextureMap2D>();
			Scene.Obj("txt-locked", cell);
			for (int s = 1; s <= 3; s++)
				Scene.Obj("star-" + s, cell).AddComponent<SpriteTextureMap2D>();
		}
		foreach (string arrow in new[] { "arrow-left", "arrow-right" })
		{
			GameObject obj = Scene.Obj(arrow, root, arrow == "arrow-left" ? -480 : 480, 0, 60);
			obj.AddComponent<BoxCollider>();
			obj.AddComponent<TouchObject>();
		}
		Scene.Obj("button-other", root, 450, 320, 60).AddComponent<BoxCollider>();
		Scene.Obj("button-close", root, -450, 320, 60).AddComponent<BoxCollider>();
	}

	static void Stars(int from, int to, int stars)
	{
		for (int i = from; i <= to; i++)
			ACCOUNT.AddResults(LEVELS.GetLevel(i).id, stars);
	}

	static void Load(string scene, int quest = 0)
	{
		Game.SetCurrQuest(LEVELS.GetQuest(quest));
		PlayerLoop.LoadScene(scene);
		PlayerLoop.Run(1);
	}

	static string[] Loads()
	{
		// 23 is the length of the "Application.LoadLevel: " prefix, so only the scene name is
		// left.
		return PlayerLoop.Log.Where(line => line.StartsWith("Application.LoadLevel: ")).Select(line => line.Substring(23)).ToArray();
	}

	/// <summary>Taps the object and returns the scenes that asked to load after it, comma-separated.</summary>
	static string TapLoads(GameObject target)
	{
		// Only log entries added after this count are returned, so earlier loads in the same test
		// don't leak into the result.
		int n = Loads().Length;
		PlayerLoop.Tap(target);
		// Waits at most 1.5 seconds for a load; a tap that loads nothing falls through, and the
		// join below gives "".
		Scene.Until(() => Loads().Length > n, 1.5f);
		PlayerLoop.Run(1);
		return string.Join(",", Loads().Skip(n));
	}

	static GameObject Find(string obj, string child = null)
	{
		GameObject found = GameObject.Find(obj);
		// The deep search runs only when a child is named and the parent exists; otherwise the
		// parent, or null, comes back.
		return child == null || found == null ? found : ObjBase.findWithNameDeep(found, child);
	}

	static string Pic(string obj, string child)
	{
		return Find(obj, child).GetComponent<SpriteTextureMap2D>().pictureName;
	}

	static string Text(string obj, string child)
	{
		return Find(obj, child).GetComponent<ObjectText>().txt;
	}

	static float Alpha(GameObject obj)
	{
		return obj.GetComponent<Renderer>().material.color.a;
	}

	[Fact]
	public void FreshQuestCellsOpenTheFirstQuestOnly()
	{
		Load("main");
		Assert.StartsWith("CELL-COOPER", Find("item-1").transform.GetChild(0).name);
		Assert.Equal("pic-1.png", Pic("item-1", "pic"));
		Assert.Equal("ЗНАКОМСТВО", Text("item-1", "txt-title"));
		Assert.Equal("stars-0.png", Pic("item-1", "stars"));
		// The cell was built at size 200, so a larger x shows the first quest's cell has been
		// scaled up.
		Assert.True(Find("item-1").transform.localScale.x > 200);
		Assert.Null(Find("item-2").GetComponent<ObjectScale>());
		Assert.False(Find("item-2").GetComponent<Collider>().enabled);
		Assert.Equal(0.3f, Alpha(Find("item-3", "pic")));
		Assert.Equal(1f, Alpha(Find("item-1", "pic")));

		// The third cell is drawn at 0.3 alpha and ignores taps, while the first cell opens the
		// index with quest game-1.
		Assert.Equal("", TapLoads(Find("item-3")));
		Assert.Equal("index", TapLoads(Find("item-1")));
		Assert.Equal("game-1", Game.GetCurrQuest().id);
	}

	[Fact]
	public void CellFramesFollowQuestStarsAndThreeStarsOpenTheNextQuest()
	{
		// Per the assertions below, levels 0–7 make up the first quest and 8–15 the second. Three
		// stars give a gold frame, two give silver, and an unplayed quest gets copper.
		Stars(0, 7, 3);
		Stars(8, 15, 2);
		Game.SetCurrQuest(null);
		PlayerLoop.LoadScene("main");
		PlayerLoop.Run(1);
		Assert.StartsWith("CELL-GOLD", Find("item-1").transform.GetChild(0).name);
		Assert.StartsWith("CELL-SILVER", Find("item-2").transform.GetChild(0).name);
		Assert.StartsWith("CELL-COOPER", Find("item-3").transform.GetChild(0).name);
		Assert.NotNull(Find("item-2").GetComponent<ObjectScale>());
		Assert.Null(Find("item-1").GetComponent<ObjectScale>());

		Assert.Equal("index", TapLoads(Find("item-2")));
		Assert.Equal("game-2", Game.GetCurrQuest().id);
	}

	[Fact]
	public void QuestWithTooFewStarsShowsTheWaitAndItsBuyButton()
	{
		// One star on every first-quest level leaves the second quest behind a wait. The timer
		// starts just under three hours and the blocked menu offers a purchase instead.
		Stars(0, 7, 1);
		Load("main");
		Assert.Equal("", TapLoads(Find("item-2")));
		Assert.StartsWith("2 : 59 : 5", Text("MENU-QUEST-BLOCKED(Clone)", "txt-time"));
		Assert.Equal("ЗНАКОМСТВО", Text("MENU-QUEST-BLOCKED(Clone)", "txt-title-prev"));
		Assert.Equal("star-full.png", Pic("MENU-QUEST-BLOCKED(Clone)", "star-3"));
		Assert.Equal("iap", TapLoads(Find("MENU-QUEST-BLOCKED(Clone)", "button-buy")));

		// File time counts 100 ns ticks, so 3 * 3600 * 10000000 moves the first win back three
		// hours and the wait is over on the next load.
		ACCOUNT.GetResults(LEVELS.GetLevel(7).id).first_win_time -= 3 * 3600 * 10000000L;
		Load("main");
		Assert.Equal("index", TapLoads(Find("item-2")));
	}

	[Fact]
	public void MainButtonsAndEscape()
	{
		ACCOUNT.SetMicState(true);
		ACCOUNT.SaveAudioMyName(Scene.Clip("name", 1));
		Load("main");
		PlayerLoop.Run(3);
		VoiceCatch voice = Find("pers").GetComponent<VoiceCatch>();
		Assert.True(voice.IsCatching());
		// Three Escapes, each followed by a frame, still leave only one exit menu. While it is
		// open, voice catching stops and the quest cells ignore taps.
		for (int i = 0; i < 3; i++)
		{
			PlayerLoop.KeyDown(KeyCode.Escape);
			PlayerLoop.Step();
		}
		Assert.Single(Find("main").GetComponentsInChildren<MenuExit>(true));
		Assert.False(voice.IsCatching());
		Assert.Equal("", TapLoads(Find("item-1")));
		PlayerLoop.Tap(Find("MENU-EXIT(Clone)", "button-no"));
		Assert.Null(Find("MENU-EXIT(Clone)"));
		Assert.True(voice.IsCatching());

		// The other-games button reloads main and opens the store URL once.
		Assert.Equal("main", TapLoads(Find("button-other")));
		Assert.Equal(new[] { ACCOUNT.GetStoreURL() }, PlayerLoop.OpenedURLs);
		Assert.Equal("iap", TapLoads(Find("button-buy")));

		// In the full version the scene no longer has a buy button.
		ACCOUNT.SetFull();
		Load("main");
		Assert.Null(Find("button-buy"));
	}

	[Fact]
	public void LevelCellsShowStarsAndOpenOnlyAfterAStar()
	{
		Stars(0, 0, 2);
		Load("index");
		Assert.Equal("1", Text("level-1", "txt-number"));
		Assert.Equal(LEVELS.GetLevel(0).pic + ".png", Pic("level-1", "pic"));
		Assert.Equal("star-full.png", Pic("level-1", "star-2"));
		Assert.Equal("star-empty.png", Pic("level-1", "star-3"));
		// A level with no result hides its stars. The second level needs a result and a Redraw
		// before its stars show and it starts to pulse.
		Assert.False(Find("level-2", "star-1").activeSelf);
		Stars(1, 1, 1);
		Find("level-2").GetComponent<GameIndexItem>().Redraw();
		Assert.True(Find("level-2", "star-1").activeSelf);
		Assert.NotNull(Find("level-2").GetComponent<ObjectScale>());
		Assert.Equal(0.3f, Alpha(Find("level-3", "pic")));
		Assert.Equal("", TapLoads(Find("level-3")));

		RecordLevel level = LEVELS.GetLevel(1);
		// Tapping an open level loads its visual scene and makes that record the current level.
		Assert.Equal(level.visual, TapLoads(Find("level-2")));
		Assert.Same(level, Game.GetCurrLevel());

		// After a reload, the third level no longer ignores taps but leads to the purchase scene.
		Load("index");
		Assert.Equal("iap", TapLoads(Find("level-3")));
		Load("index");
		Assert.Equal("main", TapLoads(Find("button-close")));
	}

	[Fact]
	public void FinishedQuestIsAnnouncedOnceThenTheNextQuestIsOffered()
	{
		// Three stars on all of the first quest announce it as complete on the index, and the
		// next-quest menu appears only through its next button.
		Stars(0, 7, 3);
		Load("index");
		Assert.Equal("ЗНАКОМСТВО", Text("MENU-QUEST-COMPLETE(Clone)", "txt-quest"));
		Assert.Equal("star-full.png", Pic("MENU-QUEST-COMPLETE(Clone)", "star-3"));
		Assert.Null(Find("MENU-QUEST-AVAILABLE(Clone)"));
		PlayerLoop.Run(1);
		Assert.Equal("", TapLoads(Find("MENU-QUEST-COMPLETE(Clone)", "button-next")));
		Assert.Equal("ОБУЧЕНИЕ", Text("MENU-QUEST-AVAILABLE(Clone)", "txt-quest"));
		Assert.Equal("pic-2.png", Pic("MENU-QUEST-AVAILABLE(Clone)", "pic"));

		Assert.Equal("", TapLoads(Find("MENU-QUEST-AVAILABLE(Clone)", "button-close")));
		Assert.Equal("main", TapLoads(Find("index", "button-close")));
		Assert.Equal("index", TapLoads(Find("item-1")));
		// Coming back to the index does not show the completion again. The second quest's cells
		// are numbered from 9.
		Assert.Null(Find("MENU-QUEST-COMPLETE(Clone)"));
		Assert.Equal("index", TapLoads(Find("MENU-QUEST-AVAILABLE(Clone)", "button-next")));
		Assert.Equal("game-2", Game.GetCurrQuest().id);
		Assert.Equal("9", Text("level-1", "txt-number"));
	}

	[Fact]
	public void SliderSnapsBackAndAShortPressStillOpensItsLevel()
	{
		Load("index");
		Assert.Null(Find("arrow-left"));
		Assert.Null(Find("arrow-right"));
		GameObject slider = Find("NAVIGATE");
		Vector2 point = PlayerLoop.ScreenPoint(Find("level-1"));
		PlayerLoop.PointerDown(point);
		PlayerLoop.Step();
		PlayerLoop.PointerMove(point + new Vector2(-100, 0));
		PlayerLoop.Step();
		// The slider follows a 100-pixel drag exactly (checked to one decimal) and springs back to
		// 0 on release without opening a level.
		Assert.Equal(-100, slider.transform.localPosition.x, 1);
		PlayerLoop.PointerUp();
		PlayerLoop.Run(1);
		Assert.Equal(0, slider.transform.localPosition.x, 1);
		Assert.Equal("index", Application.loadedLevelName);

		PlayerLoop.PointerDown(point);
		PlayerLoop.Step();
		// A 10-pixel move still counts as a press, so level-1 opens its level.
		PlayerLoop.PointerMove(point + new Vector2(-10, 0));
		PlayerLoop.Step();
		PlayerLoop.PointerUp();
		Assert.True(Scene.Until(() => Application.loadedLevelName == LEVELS.GetLevel(0).visual, 2));
	}
}
