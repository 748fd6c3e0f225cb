/*
 * Plays whole levels through the player loop and checks the win and fail flow, star awards, the
 * HUD clock and the result menus against the stored account results. Each test starts from Fresh,
 * which resets the scene and installs a builder that every LoadScene call runs: it adds a camera,
 * a Game root and a tappable "target" whose tap sends the win message. Tests move time on with Run
 * or Step, tap objects, and read texts and sprite names from the cloned menus and the INTERFACE
 * object. A test that needs another layout replaces SceneBuilder itself, and calling Fresh again
 * restores the default.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	public LevelTests()
	{
		Fresh();
	}

	/// <summary>A fresh engine whose scenes are all plain levels won by tapping "target".</summary>
	static void Fresh()
	{
		Scene.Reset();
		// The builder gets the scene name on each load. The target sits at x 200 with a 100-unit
		// box so that Tap can hit it.
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			Game game = root.AddComponent<Game>();
			// The HUD is switched on only while a level record is current, so a scene loaded
			// without one gets no INTERFACE.
			game.interfaceOn = Game.GetCurrLevel() != null;
			game.messageToWin = "WIN";
			game.messageToFail = "FAIL";
			GameObject target = Scene.Obj("target", root, 200, 0, 100);
			target.AddComponent<BoxCollider>();
			target.AddComponent<TouchObject>().onTapMessage = "WIN";
		};
	}

	static string Text(string objName, string child)
	{
		return Scene.Child(objName, child).GetComponent<ObjectText>().txt;
	}

	static string Picture(string objName, string child)
	{
		return Scene.Child(objName, child).GetComponent<SpriteTextureMap2D>().pictureName;
	}

	[Fact]
	public void TimedWinGivesTwoStarsAndTheWinMenu()
	{
		// The level is set before loading so that the intro menu appears. Run(1) lets the menu
		// spawn before its texts are read.
		Game.SetCurrLevel(LEVELS.GetLevel("scene-1A"));
		PlayerLoop.LoadScene("scene-1A");
		PlayerLoop.Run(1);
		Assert.Equal("ВО ДВОРЕ", Text("MENU-INTRO(Clone)", "txt-title"));
		Assert.Contains("\n", Text("MENU-INTRO(Clone)", "txt-info"));
		PlayerLoop.Tap(Scene.Child("MENU-INTRO(Clone)", "button-start"));
		Assert.Null(GameObject.Find("MENU-INTRO(Clone)"));

		// At 10 s the clock reads 2:50 and the third star is still full. By 40 s that star is
		// empty, so a win at 40 s is worth only 2 stars.
		PlayerLoop.Run(10);
		Assert.Equal("2:50", Text("INTERFACE", "txt-progress"));
		Assert.Equal("star-full.png", Picture("INTERFACE", "star-3"));
		PlayerLoop.Run(30);
		Assert.Equal("star-empty.png", Picture("INTERFACE", "star-3"));
		PlayerLoop.Tap(GameObject.Find("target"));
		Assert.Equal(2, ACCOUNT.GetStars("scene-1A"));
		// The stars are stored at the tap itself. This run waits out the delay before the win menu
		// exists.
		PlayerLoop.Run(1.1f);

		Assert.Equal("star-full.png", Picture("MENU-WIN(Clone)", "star-2"));
		Assert.Equal("star-empty.png", Picture("MENU-WIN(Clone)", "star-3"));
		Assert.Equal("время: 40 сек", Text("MENU-WIN(Clone)", "txt-result"));
		Assert.True(Scene.Child("MENU-WIN(Clone)", "button-replay").activeSelf);
	}

	[Fact]
	public void TimeRunningOutFailsTheLevel()
	{
		Scene.StartLevel("scene-1A");
		// 181 s is one second past the 180 s the clock starts from. The fail records one fail in a
		// row and no stars, and a later WIN message neither opens the win menu nor awards stars.
		PlayerLoop.Run(181);
		Assert.NotNull(GameObject.Find("MENU-FAIL(Clone)"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-1A"));
		Assert.Equal(0, ACCOUNT.GetStars("scene-1A"));
		PUBLIC.SendMessageDown("WIN");
		PlayerLoop.Run(1.1f);
		Assert.Null(GameObject.Find("MENU-WIN(Clone)"));
		Assert.Equal(0, ACCOUNT.GetStars("scene-1A"));
	}

	[Fact]
	public void SceneWithoutALevelRecordOpensNoIntroAndStartsAtOnce()
	{
		// This builder leaves the interface flag unset and no level is current. The Game therefore
		// opens no intro and logs its start with level=none.
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			Scene.Obj(name, null).AddComponent<Game>();
		};
		PlayerLoop.LoadScene("sandbox");
		PlayerLoop.Run(1);
		Assert.Null(GameObject.Find("MENU-INTRO(Clone)"));
		Assert.True(Scene.Logged("FLURRY levelStart: level=none"));
	}

	[Fact]
	public void AfterTheResultNextReplayAndMainLeadOn()
	{
		Scene.StartLevel("scene-0A");
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		// Next from scene-0A loads scene-1 and plays video-0 full screen on the way. Until polls
		// for up to 2 s because the load is not immediate.
		PlayerLoop.Tap(Scene.Child("MENU-WIN(Clone)", "button-next"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "scene-1", 2));
		Assert.True(Scene.Logged("Handheld.PlayFullScreenMovie: video-0.mp4"));

		PlayerLoop.Run(1);
		PlayerLoop.Tap(Scene.Child("MENU-INTRO(Clone)", "button-start"));
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		PlayerLoop.Tap(Scene.Child("MENU-WIN(Clone)", "button-replay"));
		Assert.True(Scene.Until(() => Scene.Logged("Application.LoadLevel: scene-1"), 2));
		// One Step after the logged LoadLevel lets the reloaded scene set its level. After a
		// replay that level must still be scene-1.
		PlayerLoop.Step();
		Assert.Equal(LEVELS.GetLevel("scene-1"), Game.GetCurrLevel());

		PlayerLoop.Run(1);
		PlayerLoop.Tap(Scene.Child("MENU-INTRO(Clone)", "button-start"));
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		// Next from scene-1 leads to the scene named iap, not to another level.
		PlayerLoop.Tap(Scene.Child("MENU-WIN(Clone)", "button-next"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "iap", 2));

		Fresh();
		Scene.StartLevel("scene-0A");
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		PlayerLoop.Tap(Scene.Child("MENU-WIN(Clone)", "button-main"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "index", 2));

		Fresh();
		// With IAB.ID0 owned and quest 0 current, next from level 7 loads level 8's visual scene
		// and makes game-2 the current quest.
		GoogleIAB.SetOwned(IAB.ID0);
		Game.SetCurrQuest(LEVELS.GetQuest(0));
		Scene.StartLevel(LEVELS.GetLevel(7).id);
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		PlayerLoop.Tap(Scene.Child("MENU-WIN(Clone)", "button-next"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == LEVELS.GetLevel(8).visual, 2));
		Assert.Equal("game-2", Game.GetCurrQuest().id);
	}

	[Fact]
	public void PauseStopsTheClock()
	{
		Scene.StartLevel("scene-1A");
		PlayerLoop.Run(10);
		// Escape toggles the pause, and the Step processes the key. While paused, 60 s pass
		// without the clock leaving 2:50.
		PlayerLoop.KeyDown(KeyCode.Escape);
		PlayerLoop.Step();
		Assert.Equal(1, Game.pauseCount);
		PlayerLoop.Run(60);
		Assert.Equal("2:50", Text("INTERFACE", "txt-progress"));
		PlayerLoop.KeyDown(KeyCode.Escape);
		PlayerLoop.Step();
		Assert.Equal(0, Game.pauseCount);
		PlayerLoop.Run(10);
		// Only 10 + 10 = 20 s of play count, so progressValue is 180 − 20 = 160. The third star
		// stays full and the win is worth 3 stars.
		Assert.Equal(160, GameObject.Find("INTERFACE").GetComponent<Interface>().progressValue);
		Assert.Equal("star-full.png", Picture("INTERFACE", "star-3"));
		PlayerLoop.Tap(GameObject.Find("target"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-1A"));

		Fresh();
		Scene.StartLevel("scene-0A");
		// Here the level is won while paused. Loading the next scene must bring pauseCount back to
		// 0.
		PlayerLoop.KeyDown(KeyCode.Escape);
		PlayerLoop.Step();
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		PlayerLoop.Tap(Scene.Child("MENU-WIN(Clone)", "button-next"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "scene-1", 2));
		Assert.Equal(0, Game.pauseCount);
	}

	[Fact]
	public void UntimedWinGivesOneStarAndAFastTimedWinThreeWithoutReplay()
	{
		// scene-2 is untimed: the win gives 1 star, stored as soon as the target is tapped.
		Scene.StartLevel("scene-2");
		PlayerLoop.Tap(GameObject.Find("target"));
		Assert.Equal(1, ACCOUNT.GetStars("scene-2"));

		Fresh();
		// A timed win at 10 s earns all 3 stars, and the win menu then hides its replay button.
		Scene.StartLevel("scene-1A");
		PlayerLoop.Run(10);
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		Assert.Equal(3, ACCOUNT.GetStars("scene-1A"));
		Assert.False(Scene.Child("MENU-WIN(Clone)", "button-replay").activeSelf);
	}

	[Fact]
	public void MenuReplayDrawsStarsAndRunsItsActions()
	{
		string done = null;
		MenuReplay menu = null;
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj("replay", null);
			menu = root.AddComponent<MenuReplay>();
			for (int i = 1; i <= 3; i++)
				Scene.Obj("star-" + i, root).AddComponent<SpriteTextureMap2D>();
			Scene.Obj("button-replay", root, -200, -250, 100).AddComponent<BoxCollider>();
			Scene.Obj("button-next", root, 200, -250, 100).AddComponent<BoxCollider>();
		};
		// LoadScene runs the builder, which captures the new MenuReplay. Init must come before the
		// Step in which the menu lays itself out.
		PlayerLoop.LoadScene("replay");
		// A null replay action hides the replay button and centres next at x 0. Tapping next runs
		// its action and destroys the menu root. With a replay action, both buttons show and next
		// keeps x 200.
		menu.Init(2, null, () => done = "next");
		PlayerLoop.Step();
		Assert.Equal("star-full.png", Picture("replay", "star-2"));
		Assert.Equal("star-empty.png", Picture("replay", "star-3"));
		Assert.False(Scene.Child("replay", "button-replay").activeSelf);
		Assert.Equal(0, Scene.Child("replay", "button-next").transform.position.x);
		PlayerLoop.Tap(Scene.Child("replay", "button-next"));
		Assert.Equal("next", done);
		Assert.Null(GameObject.Find("replay"));

		PlayerLoop.LoadScene("replay");
		menu.Init(1, () => done = "replay", () => done = "next");
		PlayerLoop.Step();
		Assert.Equal(200, Scene.Child("replay", "button-next").transform.position.x);
		PlayerLoop.Tap(Scene.Child("replay", "button-replay"));
		Assert.Equal("replay", done);
	}

	/// <summary>Stars on the HUD use &lt;= at an exact threshold, the win uses &lt;; a second result is ignored.</summary>
	[Fact]
	public void ExactGoldTimeShowsThreeStarsButWinsTwoAndOnlyOnce()
	{
		Game.SetCurrLevel(LEVELS.GetLevel("scene-1A"));
		PlayerLoop.LoadScene("scene-1A");
		for (int i = 0; i < 2; i++)
			PlayerLoop.Step(0.5f);
		PUBLIC.SendMessageDown("MENU_MESSAGE_START");
		// 60 steps of 0.5 s make exactly 30 s, the third-star threshold, and the HUD's <= keeps
		// that star full.
		for (int i = 0; i < 60; i++)
			PlayerLoop.Step(0.5f);
		Assert.Equal("star-full.png", Picture("INTERFACE", "star-3"));
		// The first WIN fixes the result at 2 stars, because 30 is not < 30. The FAIL and the
		// second WIN after it change neither the stars, the fail count nor the menus, and only one
		// completion log line is written.
		PUBLIC.SendMessageDown("WIN");
		PUBLIC.SendMessageDown("FAIL");
		PUBLIC.SendMessageDown("WIN");
		PlayerLoop.Run(2);
		Assert.Equal(2, ACCOUNT.GetStars("scene-1A"));
		Assert.Equal(0, ACCOUNT.GetFailsInRow("scene-1A"));
		Assert.Null(GameObject.Find("MENU-FAIL(Clone)"));
		Assert.Single(PlayerLoop.Log.FindAll(line => line.StartsWith("FLURRY levelComplete")));
	}

	[Fact]
	public void ResultTimeShowsMinutes()
	{
		Scene.StartLevel("scene-1A");
		// 75 s shows in the result text as 1 minute and 15 seconds, against "40 сек" for a time
		// under a minute.
		PlayerLoop.Run(75);
		PlayerLoop.Tap(GameObject.Find("target"));
		PlayerLoop.Run(1.1f);
		Assert.Equal("время: 1мин 15 сек", Text("MENU-WIN(Clone)", "txt-result"));
	}

	class RateProbe : Game
	{
		public float Rate() { return simpleRate(); }
		public float RateStars() { return simpleRateStars(); }
	}

	/// <summary>simpleRate is the share of fails in a row (capped at 1); simpleRateStars falls from 1 to 0 with stars.</summary>
	[Fact]
	public void SimpleRatesFollowTheProfile()
	{
		GameObject obj = Scene.Obj("probe", null);
		// The object is deactivated before AddComponent so that Unity does not call the probe
		// Game's Awake.
		obj.SetActive(false);
		RateProbe probe = obj.AddComponent<RateProbe>();
		Game.SetCurrLevel(null);
		Assert.Equal(0f, probe.Rate());
		Assert.Equal(1f, probe.RateStars());
		Game.SetCurrLevel(LEVELS.GetLevel("scene-2"));
		// Two fails in a row give 0.4, that is 2 of 5. Seven fails would be 1.4 and are capped at
		// 1.
		ACCOUNT.AddResults("scene-2", 0);
		ACCOUNT.AddResults("scene-2", 0);
		Assert.Equal(0.4f, probe.Rate(), 3);
		for (int i = 0; i < 5; i++)
			ACCOUNT.AddResults("scene-2", 0);
		Assert.Equal(1f, probe.Rate());
		// A 1-star result resets the fails in a row, so the rate drops to 0. The star rate becomes
		// 1 − 1/3 = 2/3.
		ACCOUNT.AddResults("scene-2", 1);
		Assert.Equal(0f, probe.Rate());
		Assert.Equal(2f / 3f, probe.RateStars(), 3);
	}
}
