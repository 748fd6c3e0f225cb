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
	/// <summary>No server runs here: HTTP goes to a closed port of this machine, so WWW fails at once.</summary>
	static Scene()
	{
		System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9");
	}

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

	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	public static AnimationClip Anim(string name, float seconds = 1)
	{
		return new AnimationClip { name = name, length = seconds };
	}

	/// <summary>The main menu scene: the character "pers" with its bump, the buttons and three quest cells.</summary>
	public static GameMain BuildMain()
	{
		Camera();
		GameObject root = Obj("main", null);
		GameMain main = root.AddComponent<GameMain>();
		main.interfaceOn = false;
		main.voiceCatcherName = "pers";
		main.personBumpName = "bump";
		main.audioPersHallo = Clip("hallo", 2);
		main.audioPersMeeting = Clip("meeting", 2);
		main.audioPersYourNameIs = Clip("your-name-is", 1);
		main.audioPersIsCorrect = Clip("is-correct", 1);
		main.audioUserNameDefault = Clip("name-default", 1);
		main.audioPersSpeaches = new[] { Clip("speach-1", 2), Clip("speach-2", 2) };
		main.audioPersOnPleasure = new[] { Clip("pleasure", 1) };
		main.audioPersOnAttack = Clip("attack", 1);
		main.clipPersIdle = Anim("idle");
		main.clipPersRecord = Anim("record");
		main.clipPersUserSpeach = new[] { Anim("user-speach") };
		main.clipPersSpeach = new[] { Anim("speach") };
		main.clipPersOnPleasure = Anim("on-pleasure");
		main.clipPersOnAttack = Anim("on-attack");
		Obj("OBJECT-SUBMIT", root, 0, 0, 300).AddComponent<BoxCollider>();
		Obj("text-submit", root, 0, 500);
		GameObject pers = Obj("pers", root, -300, -100, 200);
		pers.AddComponent<AudioSource>();
		pers.AddComponent<VoiceCatch>();
		Obj("bump", pers, 0, 0, 1).AddComponent<BoxCollider>();
		foreach (string button in new[] { "button-other", "button-rename", "button-buy" })
			Obj(button, root, 450, 300 - 100 * System.Array.IndexOf(new[] { "button-other", "button-rename", "button-buy" }, button), 60).AddComponent<BoxCollider>();
		GameObject mic = Obj("button-micro", root, 450, -300, 60);
		mic.AddComponent<BoxCollider>();
		mic.AddComponent<ObjectButton>();
		GameObject items = Obj("ITEMS", root);
		for (int i = 1; i <= 3; i++)
			Obj("item-" + i, items, 250 * (i - 2) + 100, 150, 200).AddComponent<BoxCollider>();
		return main;
	}

	/// <summary>The named descendant of the named object.</summary>
	public static GameObject Child(string objName, string child)
	{
		return ObjBase.findWithNameDeep(GameObject.Find(objName), child);
	}

	/// <summary>Opens the level as ROOT's navigation does, lets the fade pass and taps the intro's start.</summary>
	public static void StartLevel(string levelId)
	{
		Game.SetCurrLevel(LEVELS.GetLevel(levelId));
		PlayerLoop.LoadScene(levelId);
		PlayerLoop.Run(1);
		PlayerLoop.Tap(Child("MENU-INTRO(Clone)", "button-start"));
	}
}
