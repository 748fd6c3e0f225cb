// Stand-in for the Unity engine: GameObject with its components, active state, tags and lookups.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		readonly Transform transformComponent;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		/// <summary>Prefab assets from Resources.Load are not in the scene until instantiated.</summary>
		internal bool isAsset;

		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag the project does not define
		/// is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) : this(name, PlayerLoop.creatingAsset)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			transformComponent = new Transform();
			transformComponent.owner = this;
			components.Add(transformComponent);
			if (!asset)
				PlayerLoop.Register(this);
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformComponent; t != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfFlag)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			bool wasActive = activeInHierarchy;
			activeSelfFlag = value;
			if (wasActive != activeInHierarchy)
				PlayerLoop.OnActiveChanged(this, !wasActive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			// Only m_Type0 is honoured here; Unity also adds the second and third types the
			// attribute can name.
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.m_Type0) == null)
					AddComponent(required.m_Type0);
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.owner = this;
			components.Add(component);
			if (!isAsset)
				PlayerLoop.OnComponentAdded(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(transformComponent, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeSelfFlag)
				return;
			list.AddRange(t.gameObject.GetComponents<T>());
			for (int i = 0; i < t.childCount; i++)
				CollectInChildren(t.GetChild(i), includeInactive, list);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		/// <summary>Calls the method of that name, private ones included, on every script of this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed)
					received |= Messages.Send(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active object of that name, or null.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in PlayerLoop.objects)
			{
				// The name must match whole: a path such as "Parent/Child", which Unity's Find
				// resolves through the hierarchy, finds nothing here.
				if (!go.destroyed && go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		/// <summary>Active objects only; an empty array when none.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.objects)
			{
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
					list.Add(go);
			}
			return list.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	/// <summary>Instantiate: a deep copy of the object, its children and its components' serialized fields.</summary>
	internal static class Cloner
	{
		internal static GameObject Clone(GameObject original, Vector3? position)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool creating = PlayerLoop.creatingAsset;
			PlayerLoop.creatingAsset = false;
			GameObject clone;
			try
			{
				clone = CloneTree(original, map);
			}
			finally
			{
				PlayerLoop.creatingAsset = creating;
			}
			clone.name = original.name + "(Clone)";
			clone.transform.localScale = original.transform.localScale;
			clone.transform.position = position ?? original.transform.position;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component source = pair.Key as Component;
				if (source != null)
					CopyFields(source, (Component)pair.Value, map);
			}
			PlayerLoop.AwakeTree(clone);
			return clone;
		}

		static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(original.name, false);
			clone.tag = original.tag;
			clone.activeSelfFlag = original.activeSelfFlag;
			map[original] = clone;
			map[original.transform] = clone.transform;
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = clone;
				clone.components.Add(copy);
				map[c] = copy;
			}
			for (int i = 0; i < original.transform.childCount; i++)
			{
				Transform child = original.transform.GetChild(i);
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.SetParentLocal(clone.transform, child.localPosition, child.localScale);
			}
			return clone;
		}

		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			if (!(source is MonoBehaviour))
			{
				target.CopyFrom(source, map);
				return;
			}
			((Behaviour)target).enabled = ((Behaviour)source).enabled;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					f.SetValue(target, Remap(f.GetValue(source), map));
				}
			}
		}

		/// <summary>References inside the cloned tree point at the clones; arrays and lists are copied.</summary>
		internal static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null))
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			System.Collections.IList list = value as System.Collections.IList;
			if (list != null && value.GetType().IsGenericType)
			{
				System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			// Any other class instance is shared by reference between original and clone, and
			// field types Unity would not serialize are copied too; Unity deep-copies
			// [Serializable] classes and leaves unserializable fields at their defaults.
			return value;
		}
	}
}
