using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Global game services: the UI language, the darkness overlay, menus, the message bus and small
/// text helpers.
/// </summary>
public class PUBLIC
{
	public static Language language = Language.RU;
	public static SpriteTextureMap2D DARKNESS;

	const float DARKNESS_TIME = 0.5f;
	const float DARKNESS_Z = 0.5f;
	const float MENU_Z = 1f;

	/// <summary>
	/// The full-screen overlay under ROOT, in front of the camera; it starts dark.
	/// </summary>
	public static void initDarkness()
	{
		GameObject obj = new GameObject("DARKNESS");
		obj.transform.parent = ObjBase.ROOT.transform;
		obj.AddComponent<MeshRenderer>();
		DARKNESS = obj.AddComponent<SpriteTextureMap2D>();
		DARKNESS.setAlpha(1);
		Camera cam = Camera.main;
		if (cam != null)
			obj.transform.position = cam.transform.position + Vector3.forward * DARKNESS_Z;
	}

	/// <summary>
	/// Fades the darkness out (the scene appears), then calls onComplete.
	/// </summary>
	public static void downDarkness(System.Action onComplete)
	{
		fadeDarkness(0, onComplete);
	}

	/// <summary>
	/// Fades to dark, then calls onComplete.
	/// </summary>
	public static void riseDarkness(System.Action onComplete)
	{
		fadeDarkness(1, onComplete);
	}

	private static void fadeDarkness(float alpha, System.Action onComplete)
	{
		if (DARKNESS == null)
		{
			if (onComplete != null)
				onComplete();
			return;
		}
		DARKNESS.StartCoroutine(fade(alpha, onComplete));
	}

	private static IEnumerator fade(float alphaTo, System.Action onComplete)
	{
		float alphaFrom = DARKNESS.GetComponent<Renderer>().material.color.a;
		float startTime = Time.time;
		while (Time.time - startTime < DARKNESS_TIME)
		{
			DARKNESS.setAlpha(Mathf.Lerp(alphaFrom, alphaTo, (Time.time - startTime) / DARKNESS_TIME));
			yield return null;
		}
		DARKNESS.setAlpha(alphaTo);
		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// The named menu prefab, instantiated in front of the camera and active.
	/// </summary>
	public static GameObject OpenMenu(string menuName)
	{
		Vector3 pos = Vector3.zero;
		Camera cam = Camera.main;
		if (cam != null)
			pos = cam.transform.position + Vector3.forward * MENU_Z;
		return Object.Instantiate(Resources.Load(menuName), pos, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// The named menu prefab, instantiated under parent at depth z and left inactive.
	/// </summary>
	public static GameObject GetMenu(string menuName, Transform parent, float z)
	{
		GameObject prefab = (GameObject)Resources.Load(menuName);
		prefab.SetActive(false);
		GameObject menu = Object.Instantiate(prefab);
		prefab.SetActive(true);
		menu.transform.parent = parent;
		menu.transform.localPosition = new Vector3(0, 0, z);
		return menu;
	}

	/// <summary>
	/// The objects ordered by the last number in their names, so element i binds to item i.
	/// </summary>
	public static GameObject[] SortByIndex(GameObject[] objs)
	{
		List<GameObject> list = new List<GameObject>(objs);
		List<GameObject> sorted = new List<GameObject>();
		while (list.Count > 0)
		{
			GameObject min = list[0];
			foreach (GameObject obj in list)
			{
				if (getIndex(obj.name) < getIndex(min.name))
					min = obj;
			}
			list.Remove(min);
			sorted.Add(min);
		}
		return sorted.ToArray();
	}

	private static int getIndex(string name)
	{
		int end = name.Length;
		while (end > 0 && !char.IsDigit(name[end - 1]))
			end--;
		int start = end;
		while (start > 0 && char.IsDigit(name[start - 1]))
			start--;
		if (start == end)
			return -1;
		return int.Parse(name.Substring(start, end - start));
	}

	/// <summary>
	/// Delivers the message to every CatchMessage under ROOT.
	/// </summary>
	public static void SendMessageDown(string message)
	{
		if (ObjBase.ROOT != null)
			ObjBase.ROOT.GetComponent<ROOT>().MessageManager(message);
	}

	/// <summary>
	/// Wraps text at spaces into lines of at most lineLength characters; a longer word keeps a
	/// line of its own.
	/// </summary>
	public static string formatString(string text, int lineLength)
	{
		if (text == null)
			return null;
		StringBuilder result = new StringBuilder();
		string line = "";
		foreach (string word in text.Split(' '))
		{
			if (line.Length > 0 && line.Length + 1 + word.Length > lineLength)
			{
				result.Append(line).Append('\n');
				line = word;
			}
			else
				line = line.Length > 0 ? line + " " + word : word;
		}
		return result.Append(line).ToString();
	}

	public static void OutDebug(string message)
	{
		Debug.Log(message);
	}
}
