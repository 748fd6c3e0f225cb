using UnityEngine;
using Xunit;

public class StartTests
{
	public StartTests()
	{
		Scene.Reset();
	}

	/// <summary>GooglePlayPreload → start scene → the start button asks for the main menu.</summary>
	[Fact]
	public void PreloadOpensStartWhoseButtonLeadsToMain()
	{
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
		PlayerLoop.LoadScene("preload");
		Assert.True(Scene.Until(() => Application.loadedLevelName == "start", 1));
		PlayerLoop.Run(1);

		PlayerLoop.Tap(GameObject.Find("button-start"));
		Assert.True(Scene.Until(() => Application.loadedLevelName == "main", 2));
		Assert.Single(PlayerLoop.Log.FindAll(line => line == "Application.LoadLevel: main"));
	}
}
