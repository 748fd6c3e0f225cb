/*
 * Drives the game from the preload scene through the start scene to the main menu, using scenes
 * that the constructor describes to PlayerLoop.SceneBuilder by name. Each test loads a scene, taps
 * the start button and waits for Application.loadedLevelName to change. It then counts the
 * LoadLevel lines in PlayerLoop.Log, so a second request for main would fail the test.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	public StartTests()
	{
		// xUnit builds a new instance for each test, so this reset and builder apply to every
		// test.
		Scene.Reset();
		PlayerLoop.SceneBuilder = name =>
		{
			if (name == "preload")
				new GameObject("preload").AddComponent<GooglePlayPreload>();
			if (name == "start")
			{
				Scene.Camera();
				GameObject start = Scene.Obj("start", null);
				start.AddComponent<GameStart>().interfaceOn = false;
				Scene.Obj("button-start", start, 0, -200, 100).AddComponent<BoxCollider>();
			}
		};
	}

	/// <summary>GooglePlayPreload → start scene → the start button asks for the main menu.</summary>
	[Fact]
	public void PreloadOpensStartWhoseButtonLeadsToMain()
	{
		PlayerLoop.LoadScene("preload");
		Assert.True(Scene.Until(() => Application.loadedLevelName == "start", 1));
		PlayerLoop.Run(1);

		PlayerLoop.Tap(GameObject.Find("button-start"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "main", 2));
		Assert.Single(PlayerLoop.Log.FindAll(line => line == "Application.LoadLevel: main"));
	}

	/// <summary>The button works only once the microphone prompt is answered (here: refused), and only once.</summary>
	[Fact]
	public void StartButtonWaitsForTheMicrophonePromptAndClosesOnce()
	{
		// The prompt is refused. The first tap comes before the prompt is answered, so the level
		// must stay at start while the Microphone disabled line is logged.
		PlayerLoop.UserAuthorized = false;
		PlayerLoop.LoadScene("start");
		PlayerLoop.Tap(GameObject.Find("button-start"));
		PlayerLoop.Run(1);
		Assert.True(Scene.Logged("Microphone disabled"));
		Assert.Equal("start", Application.loadedLevelName);

		// Two quick taps after the answer must still produce exactly one LoadLevel for main.
		PlayerLoop.Tap(GameObject.Find("button-start"));
		PlayerLoop.Tap(GameObject.Find("button-start"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "main", 2));
		PlayerLoop.Run(1);
		Assert.Single(PlayerLoop.Log.FindAll(line => line == "Application.LoadLevel: main"));
	}
}
