using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test fixture: a fresh engine, profile folder and game statics, and the few objects every scene
/// needs.
/// </summary>
static class Scene
{
	public static void Reset()
	{
		PlayerLoop.Reset();
		PlayerLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Game.SetCurrLevel(null);
		Game.SetCurrQuest(null);
		Game.pauseCount = 0;
		ACCOUNT.Reset();
		ACCOUNT.SetLevelsUnlocked(-1);
		LEVELS.RestoreLevels();
		PUBLIC.language = Language.RU;
		GoogleIAB.ResetStore();
		AdMobAndroid.ResetState();
		ChartboostAndroid.ResetState();
	}

	/// <summary>An orthographic camera where one world unit is one pixel of the 1024×768 screen.</summary>
	public static GameObject Camera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 384;
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}

	/// <summary>A named child of parent (null for a root object) at a local position and size.</summary>
	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float size = 1)
	{
		GameObject obj = new GameObject(name);
		if (parent != null)
			obj.transform.parent = parent.transform;
		obj.transform.localPosition = new Vector3(x, y, 0);
		obj.transform.localScale = new Vector3(size, size, 1);
		return obj;
	}

	/// <summary>Turns frames until the condition holds, at most maxSeconds; returns whether it held.</summary>
	public static bool Until(Func<bool> condition, float maxSeconds = 10)
	{
		for (int i = 0; i < maxSeconds * 60 && !condition(); i++)
			PlayerLoop.Step();
		return condition();
	}

	public static bool Logged(string text)
	{
		return PlayerLoop.Log.Exists(line => line.Contains(text));
	}
}
