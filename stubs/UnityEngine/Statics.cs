// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, Handheld and the enums
// the scripts name. The host (PlayerLoop) drives time, input, the screen size and scene loads.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static float now;
		internal static float delta;
		internal static int frame;

		public static float time { get { return now; } }
		public static float deltaTime { get { return delta; } }
		public static int frameCount { get { return frame; } }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Home = 278,
		Menu = 319
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}

	public static class Input
	{
		internal static bool mouseHeld;
		internal static bool mouseDown;
		internal static bool mouseUp;
		internal static Vector3 mousePos;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return mousePos; } }
		/// <summary>
		/// Always Unknown here; Unity reports the device's orientation on handhelds.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

		/// <summary>
		/// Only button 0 is simulated: buttons 1 and 2 always read false here, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		/// <summary>True only in the frame the key went down.</summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}

	public static class Screen
	{
		internal static int screenWidth = 1024;
		internal static int screenHeight = 768;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static float dpi { get { return 160; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum UserAuthorization
	{
		WebCam = 1,
		Microphone = 2
	}

	public static class Application
	{
		internal static string levelName = "";
		internal static string dataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in");

		public static string loadedLevelName { get { return levelName; } }
		public static string persistentDataPath { get { return dataPath; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>The scene is built at the end of the frame, after the old one is destroyed.</summary>
		public static void LoadLevel(string name)
		{
			Debug.Log("Application.LoadLevel: " + name);
			PlayerLoop.pendingLevel = name;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			PlayerLoop.OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			// Only logged: the program keeps running, whereas a Unity player would quit.
			Debug.Log("Application.Quit");
		}

		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			Debug.Log("Application.RequestUserAuthorization: " + mode);
			return new AsyncOperation();
		}

		public static bool HasUserAuthorization(UserAuthorization mode)
		{
			// The mode is ignored here: one host flag answers for webcam and microphone alike.
			return PlayerLoop.UserAuthorized;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		static void Write(string level, object message)
		{
			string text = level + (message == null ? "Null" : message.ToString());
			PlayerLoop.Log.Add(text);
			System.Console.WriteLine(text);
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3
	}

	/// <summary>No movie player here: the request is logged.</summary>
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return true;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always true here, even for RequestUserAuthorization, which in Unity completes only once
		/// the user answers.
		/// </summary>
		public bool isDone { get { return true; } }
	}
}
