// Stand-in for the Unity engine: the host side. It turns frames (Start, Update, coroutines, the
// engine components, end-of-frame destruction and scene loads), builds scenes through the
// host's SceneBuilder, feeds pointer, key and microphone input, and keeps the log. Only tests
// and the example call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal const int DefaultSeed = 1;

		internal static bool creatingAsset;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static string pendingLevel;
		static readonly List<Routine> routines = new List<Routine>();
		static List<Component> buildAwake;

		/// <summary>Builds, in code, the objects of the scene of that name; LoadLevel calls it.</summary>
		public static Action<string> SceneBuilder;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool UserAuthorized = true;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string PersistentDataPath
		{
			get { return Application.dataPath; }
			set { Application.dataPath = value; }
		}

		public static void SetScreen(int width, int height)
		{
			Screen.screenWidth = width;
			Screen.screenHeight = height;
		}

		/// <summary>
		/// Destroys everything; scripts get only OnDisable (so they let go of static events). Time,
		/// input, log and random seed start over.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed)
					{
						try
						{
							Disable(mb);
						}
						catch (Exception e)
						{
							Debug.LogError(e);
						}
					}
				}
			}
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			routines.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			buildAwake = null;
			SceneBuilder = null;
			Time.now = 0;
			Time.delta = 0;
			Time.frame = 0;
			Input.mouseHeld = Input.mouseDown = Input.mouseUp = false;
			Input.keysDown.Clear();
			Log.Clear();
			OpenedURLs.Clear();
			UserAuthorized = true;
			Application.levelName = "";
			SetScreen(1024, 768);
			Resources.Clear();
			Microphone.Reset();
			Random.InitState(DefaultSeed);
		}

		/// <summary>Loads a scene at once: the start of a run.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			}
			Application.levelName = name;
			buildAwake = new List<Component>();
			List<Component> toAwake = buildAwake;
			try
			{
				if (SceneBuilder != null)
					SceneBuilder(name);
			}
			finally
			{
				buildAwake = null;
			}
			foreach (Component c in toAwake)
			{
				if (!c.destroyed && c.gameObject.activeInHierarchy)
					Awaken(c);
			}
		}

		public static void Step()
		{
			Step(1f / 60f);
		}

		public static void Step(float deltaTime)
		{
			Time.delta = deltaTime;
			Time.now += deltaTime;
			Time.frame++;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.started && mb.awoken && Runs(mb))
				{
					mb.started = true;
					Messages.Send(mb, "Start", null);
				}
			}
			// Components created later update first.
			Component[] snapshot = components.ToArray();
			for (int i = snapshot.Length - 1; i >= 0; i--)
			{
				MonoBehaviour mb = snapshot[i] as MonoBehaviour;
				if (mb != null && mb.started && Runs(mb))
					Messages.Send(mb, "Update", null);
			}
			// This stub sends no FixedUpdate or LateUpdate message, and engine components such as
			// Rigidbody advance once a frame after the coroutines rather than on a fixed physics
			// step.
			TickRoutines();
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (!(c is MonoBehaviour) && !c.destroyed && c.gameObject.activeInHierarchy && (b == null || b.enabled))
					c.EngineUpdate(deltaTime);
			}
			Microphone.Capture(deltaTime);
			EndOfFrame();
			Input.mouseDown = Input.mouseUp = false;
			Input.keysDown.Clear();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds * 60f - 0.001f);
			for (int i = 0; i < frames; i++)
				Step();
		}

		public static void PointerDown(Vector2 screenPoint)
		{
			Input.mousePos = screenPoint;
			Input.mouseHeld = true;
			Input.mouseDown = true;
		}

		public static void PointerMove(Vector2 screenPoint)
		{
			Input.mousePos = screenPoint;
		}

		public static void PointerUp()
		{
			Input.mouseHeld = false;
			Input.mouseUp = true;
		}

		/// <summary>Press at the object's screen position, a frame, release, a frame.</summary>
		public static void Tap(GameObject target)
		{
			PointerDown(ScreenPoint(target));
			Step();
			PointerUp();
			Step();
		}

		/// <summary>Where the object (the centre of its collider when it has one) is on the screen.</summary>
		public static Vector2 ScreenPoint(GameObject target)
		{
			Vector3 world = target.transform.position;
			Collider collider = target.GetComponent<Collider>();
			if (collider != null)
			{
				Vector3 min, max;
				collider.GetBox(out min, out max);
				world = (min + max) / 2;
			}
			return Camera.main.WorldToScreenPoint(world);
		}

		public static void KeyDown(KeyCode key)
		{
			Input.keysDown.Add(key);
		}

		/// <summary>Samples the microphone records, one per sample of its frequency, while it records.</summary>
		public static void FeedMicrophone(float[] samples)
		{
			foreach (float s in samples)
				Microphone.input.Enqueue(s);
		}

		static bool Runs(Behaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static IEnumerable<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Component c in components)
			{
				Collider collider = c as Collider;
				if (collider != null && collider.Active)
					list.Add(collider);
			}
			return list;
		}

		internal static void OnComponentAdded(Component c)
		{
			components.Add(c);
			if (buildAwake != null)
				buildAwake.Add(c);
			else if (c.gameObject.activeInHierarchy)
				Awaken(c);
		}

		/// <summary>Registers the components of a fresh clone and wakes the active ones.</summary>
		internal static void AwakeTree(GameObject root)
		{
			List<Component> added = new List<Component>();
			CollectTree(root.transform, added);
			foreach (Component c in added)
				OnComponentAddedQuiet(c);
			if (buildAwake != null)
			{
				buildAwake.AddRange(added);
				return;
			}
			foreach (Component c in added)
			{
				if (!c.destroyed && c.gameObject.activeInHierarchy)
					Awaken(c);
			}
		}

		static void OnComponentAddedQuiet(Component c)
		{
			components.Add(c);
		}

		static void CollectTree(Transform t, List<Component> list)
		{
			foreach (Component c in t.gameObject.components)
			{
				if (!(c is Transform))
					list.Add(c);
			}
			for (int i = 0; i < t.childCount; i++)
				CollectTree(t.GetChild(i), list);
		}

		static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake", null);
			}
			if (!mb.enableSent && Runs(mb))
			{
				mb.enableSent = true;
				Messages.Send(mb, "OnEnable", null);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb.enableSent)
			{
				mb.enableSent = false;
				Messages.Send(mb, "OnDisable", null);
			}
		}

		internal static void OnActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset || go.destroyed)
				return;
			List<Component> list = new List<Component>();
			CollectActiveTree(go.transform, list);
			foreach (Component c in list)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				if (nowActive)
					Awaken(mb);
				else
				{
					Disable(mb);
					StopCoroutines(mb);
				}
			}
		}

		static void CollectActiveTree(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.components);
			for (int i = 0; i < t.childCount; i++)
			{
				if (t.GetChild(i).gameObject.activeSelfFlag)
					CollectActiveTree(t.GetChild(i), list);
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.destroyed || b.gameObject.isAsset || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
				Awaken(mb);
			else
				Disable(mb);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				go.destroyed = true;
				go.transform.Attach(null);
				return;
			}
			Component component = obj as Component;
			// Unity refuses to destroy a Transform and logs an error; this stub destroys the whole
			// GameObject instead.
			if (component is Transform)
			{
				DestroyNow(component.gameObject);
				return;
			}
			if (component != null)
			{
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.gameObject.isAsset)
			{
				Disable(mb);
				StopCoroutines(mb);
				if (mb.awoken)
					Messages.Send(mb, "OnDestroy", null);
			}
			c.destroyed = true;
		}

		static void EndOfFrame()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object obj in list)
					DestroyNow(obj);
			}
			if (pendingLevel != null)
			{
				string name = pendingLevel;
				pendingLevel = null;
				LoadScene(name);
			}
			objects.RemoveAll(go => go.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator iterator;
			public object waiting;
			public float resumeAt;
			public int frame;
			public Coroutine handle;
		}

		/// <summary>
		/// Unity refuses to start a coroutine on an inactive object, but this stub runs the routine
		/// to its first yield at once; TickRoutines drops it on the next frame if the owner is
		/// still inactive.
		/// </summary>
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator iterator)
		{
			Routine r = new Routine();
			r.owner = owner;
			r.iterator = iterator;
			r.handle = new Coroutine();
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Routine r in routines)
			{
				if (ReferenceEquals(r.owner, owner))
					r.handle.done = true;
			}
			routines.RemoveAll(r => ReferenceEquals(r.owner, owner));
		}

		static void Advance(Routine r)
		{
			if (!r.iterator.MoveNext())
			{
				r.handle.done = true;
				routines.Remove(r);
				return;
			}
			r.waiting = r.iterator.Current;
			r.frame = Time.frame;
			WaitForSeconds wait = r.waiting as WaitForSeconds;
			if (wait != null)
				r.resumeAt = Time.now + wait.seconds;
			IEnumerator nested = r.waiting as IEnumerator;
			if (nested != null)
				r.waiting = StartCoroutine(r.owner, nested);
		}

		static void TickRoutines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (r.handle.done || !routines.Contains(r))
					continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					r.handle.done = true;
					routines.Remove(r);
					continue;
				}
				if (r.frame == Time.frame)
					continue;
				// Any yielded value other than WaitForSeconds or a Coroutine, such as
				// WaitForEndOfFrame, resumes on the next frame here, whereas Unity resumes
				// WaitForEndOfFrame at the end of the current frame.
				if (r.waiting is WaitForSeconds && Time.now < r.resumeAt)
					continue;
				Coroutine inner = r.waiting as Coroutine;
				if (inner != null && !inner.done)
					continue;
				Advance(r);
			}
		}
	}
}
