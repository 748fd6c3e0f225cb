// Stand-in for the Unity engine: Resources.Load reads the plain-text prefab files
// (Resources/<path>.prefab): one indented line per object, two spaces a level; the object's
// name, then its components by type name, each optionally followed by field=value;
// position=, scale=, tag= and active= apply to the object itself; an array of assets is a
// comma-separated list of Resources paths; a clip is missing art, named as asked and one second
// long.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

		/// <summary>A prefab that is not in the scene until instantiated, or null where nothing is there.</summary>
		public static Object Load(string path)
		{
			GameObject prefab;
			if (loaded.TryGetValue(path, out prefab))
				return prefab;
			// Only .prefab files are read here, so a path holding a texture, sound or other asset
			// gives null, whereas Unity's Resources.Load returns whatever asset is stored at that
			// path.
			string file = Path.Combine(PlayerLoop.ResourcesPath, path + ".prefab");
			if (!File.Exists(file))
				return null;
			bool creating = PlayerLoop.creatingAsset;
			PlayerLoop.creatingAsset = true;
			try
			{
				prefab = Parse(File.ReadAllLines(file), file);
			}
			finally
			{
				PlayerLoop.creatingAsset = creating;
			}
			loaded[path] = prefab;
			return prefab;
		}

		internal static void Clear()
		{
			loaded.Clear();
		}

		static GameObject Parse(string[] lines, string file)
		{
			List<GameObject> stack = new List<GameObject>();
			GameObject root = null;
			foreach (string raw in lines)
			{
				if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#"))
					continue;
				int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
				List<string> tokens = Split(raw.Trim());
				GameObject go = new GameObject(tokens[0]);
				if (depth == 0)
					root = go;
				else
					go.transform.SetParentLocal(stack[depth - 1].transform, Vector3.zero, Vector3.one);
				if (stack.Count > depth)
					stack.RemoveRange(depth, stack.Count - depth);
				stack.Add(go);
				Component current = null;
				for (int i = 1; i < tokens.Count; i++)
				{
					int eq = tokens[i].IndexOf('=');
					if (eq < 0)
					{
						current = go.AddComponent(FindType(tokens[i], file));
						continue;
					}
					string key = tokens[i].Substring(0, eq);
					string value = tokens[i].Substring(eq + 1);
					switch (key)
					{
					case "position": go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3)); break;
					case "scale": go.transform.localScale = (Vector3)Convert(value, typeof(Vector3)); break;
					case "tag": go.tag = value; break;
					case "active": go.activeSelfFlag = bool.Parse(value); break;
					default: SetField(current, key, value, file); break;
					}
				}
			}
			return root;
		}

		static List<string> Split(string line)
		{
			List<string> tokens = new List<string>();
			System.Text.StringBuilder token = new System.Text.StringBuilder();
			bool quoted = false;
			foreach (char c in line)
			{
				if (c == '"')
					quoted = !quoted;
				else if (c == ' ' && !quoted)
				{
					if (token.Length > 0)
						tokens.Add(token.ToString());
					token.Clear();
				}
				else
					token.Append(c);
			}
			if (token.Length > 0)
				tokens.Add(token.ToString());
			return tokens;
		}

		static Type FindType(string name, string file)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
				if (type != null && typeof(Component).IsAssignableFrom(type))
					return type;
			}
			throw new InvalidDataException(file + ": no component type " + name);
		}

		static void SetField(Component component, string key, string value, string file)
		{
			FieldInfo field = component == null ? null : component.GetType().GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
			{
				field.SetValue(component, Convert(value, field.FieldType));
				return;
			}
			PropertyInfo property = component == null ? null : component.GetType().GetProperty(key);
			if (property == null)
				throw new InvalidDataException(file + ": no field " + key + " on " + component);
			property.SetValue(component, Convert(value, property.PropertyType));
		}

		static object Convert(string value, Type type)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (type == typeof(string))
				return value;
			if (type == typeof(int))
				return int.Parse(value, inv);
			if (type == typeof(float))
				return float.Parse(value, inv);
			if (type == typeof(bool))
				return bool.Parse(value);
			if (type.IsEnum)
				return Enum.Parse(type, value);
			if (type == typeof(string[]))
				return value.Split(',');
			if (type == typeof(AnimationClip))
				return new AnimationClip { name = value, length = 1 };
			if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
			{
				// Asset references by Resources path; missing art stays a null entry.
				string[] paths = value.Split(',');
				Array assets = Array.CreateInstance(type.GetElementType(), paths.Length);
				for (int i = 0; i < paths.Length; i++)
				{
					Object asset = Load(paths[i]);
					if (type.GetElementType().IsInstanceOfType(asset))
						assets.SetValue(asset, i);
				}
				return assets;
			}
			string[] parts = value.Split(',');
			float[] f = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				f[i] = float.Parse(parts[i], inv);
			if (type == typeof(Vector3))
				return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
			if (type == typeof(Vector2))
				return new Vector2(f[0], f[1]);
			if (type == typeof(Color))
				return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
			throw new InvalidDataException("cannot read " + value + " as " + type);
		}
	}
}
