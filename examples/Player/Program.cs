// The host's part of a run and no more: the first scene holds GooglePlayPreload, the start scene
// is built when the game asks for it, and its start button is tapped. The engine stand-in prints
// the log as it goes; it ends with the game asking for the main menu.
using System.IO;
using UnityEngine;

static class Program
{
	static void Main()
	{
		PlayerLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "player-example");
		PlayerLoop.SceneBuilder = BuildScene;
		PlayerLoop.LoadScene("preload");
		for (int i = 0; i < 600 && Application.loadedLevelName != "start"; i++)
			PlayerLoop.Step();
		PlayerLoop.Run(2);
		PlayerLoop.Tap(GameObject.Find("button-start"));
		for (int i = 0; i < 600 && !PlayerLoop.Log.Contains("Application.LoadLevel: main"); i++)
			PlayerLoop.Step();
	}

	static void BuildScene(string name)
	{
		if (name == "preload")
		{
			new GameObject("preload").AddComponent<GooglePlayPreload>();
			return;
		}
		if (name != "start")
			return;
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 384;
		camera.transform.position = new Vector3(0, 0, -10);
		GameObject scene = new GameObject("start");
		scene.AddComponent<GameStart>().interfaceOn = false;
		GameObject button = new GameObject("button-start");
		button.transform.parent = scene.transform;
		button.transform.localScale = new Vector3(200, 80, 1);
	}
}
