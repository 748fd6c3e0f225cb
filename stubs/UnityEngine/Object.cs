// Stand-in for the Unity engine: Object, Component, Behaviour and MonoBehaviour, with Unity's
// null semantics for destroyed objects, deep-cloning Instantiate and the script messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;

		readonly int instanceId = ++lastInstanceId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return destroyed;
			Object obj = other as Object;
			return !ReferenceEquals(obj, null) && this == obj;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.destroyed;
		}

		/// <summary>A destroyed object compares equal to null, as in Unity.</summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
				PlayerLoop.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (component != null)
				go = component.gameObject;
			// Unity applies DontDestroyOnLoad only to root objects and their components, and warns
			// otherwise; this stub marks the root of whatever object it is given.
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null);
		}

		/// <summary>
		/// This stub ignores the rotation argument, unlike Unity, which gives the clone that
		/// rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position);
		}

		static Object Clone(Object original, Vector3? position)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (component != null)
				go = component.gameObject;
			// Unity can also instantiate other objects, such as materials or ScriptableObjects;
			// this stub throws for anything that is not a GameObject or a Component.
			if (go == null)
				throw new ArgumentException("Instantiate supports GameObjects and Components: " + original);
			GameObject clone = Cloner.Clone(go, position);
			if (component == null)
				return clone;
			int index = go.components.IndexOf(component);
			return clone.components[index];
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return owner.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName);
		}

		/// <summary>Engine components advance here once a frame while active and enabled.</summary>
		internal virtual void EngineUpdate(float deltaTime)
		{
		}

		internal virtual void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				PlayerLoop.OnEnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>Script messages (Awake, Start, Update…) found by name on the most derived class that declares one.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo method;
			if (cache.TryGetValue((type, name), out method))
				return method;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						method = m;
						break;
					}
				}
				if (method != null)
					break;
			}
			cache[(type, name)] = method;
			return method;
		}

		internal static bool Send(Component target, string name, object value)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method == null)
				return false;
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				// The script's own exception is rethrown and leaves the frame, whereas Unity logs
				// an exception thrown by a script message and goes on with the other scripts.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
