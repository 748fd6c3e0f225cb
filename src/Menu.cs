using UnityEngine;
using System.Collections;

/// <summary>
/// A dialog: on Start its standard buttons are attached, then init() and Go() run. The buttons send
/// the messages Game waits for and close the menu; Close destroys it and then runs onKillAction.
/// </summary>
public class Menu : TouchObject
{
	public const string MENU_MESSAGE_START = "MENU_MESSAGE_START";
	public const string MENU_MESSAGE_NEXT = "MENU_MESSAGE_NEXT";
	public const string MENU_MESSAGE_REPLAY = "MENU_MESSAGE_REPLAY";
	public const string MENU_MESSAGE_MAIN = "MENU_MESSAGE_MAIN";

	protected System.Action onKillAction;
	private bool closed;

	void Start()
	{
		attachTapAction(gameObject, "button-start", onStart);
		attachTapAction(gameObject, "button-next", onNext);
		attachTapAction(gameObject, "button-replay", onReplay);
		attachTapAction(gameObject, "button-main", onMain);
		attachTapAction(gameObject, "button-close", Close);
		init();
		Go();
	}

	protected virtual void init()
	{
	}

	protected virtual void Go()
	{
	}

	private void onStart()
	{
		SendMessage(MENU_MESSAGE_START);
		Close();
	}

	protected virtual void onNext()
	{
		SendMessage(MENU_MESSAGE_NEXT);
		Close();
	}

	protected virtual void onReplay()
	{
		SendMessage(MENU_MESSAGE_REPLAY);
		Close();
	}

	private void onMain()
	{
		SendMessage(MENU_MESSAGE_MAIN);
		Close();
	}

	public void Close()
	{
		if (closed)
			return;
		closed = true;
		Delete();
		if (onKillAction != null)
			onKillAction();
	}

	protected void SetText(string childName, string text)
	{
		MenuClass.SetText(gameObject, childName, text);
	}

	/// <summary>
	/// Plays the clips one after another on source; null clips are skipped.
	/// </summary>
	protected void PlayAudioSet(AudioSource source, AudioClip[] clips)
	{
		StartCoroutine(playAudioSet(source, clips));
	}

	private IEnumerator playAudioSet(AudioSource source, AudioClip[] clips)
	{
		foreach (AudioClip clip in clips)
		{
			if (clip == null)
				continue;
			source.clip = clip;
			source.Play();
			while (source.isPlaying)
				yield return null;
		}
	}

	/// <summary>
	/// Makes a tap on every descendant of root named childName run onTap, adding a TouchObject and
	/// a collider where missing.
	/// </summary>
	public static void attachTapAction(GameObject root, string childName, System.Action onTap)
	{
		foreach (TouchObject touch in attach(root, childName))
			touch.onTapActionExtern = onTap;
	}

	/// <summary>
	/// The same for a press; returns the objects found.
	/// </summary>
	public static GameObject[] AttachTouchAction(GameObject root, string childName, System.Action onTouch)
	{
		TouchObject[] touches = attach(root, childName);
		GameObject[] objs = new GameObject[touches.Length];
		for (int i = 0; i < touches.Length; i++)
		{
			touches[i].onTouchActionExtern = onTouch;
			objs[i] = touches[i].gameObject;
		}
		return objs;
	}

	private static TouchObject[] attach(GameObject root, string childName)
	{
		System.Collections.Generic.List<TouchObject> list = new System.Collections.Generic.List<TouchObject>();
		collect(root, childName, list);
		return list.ToArray();
	}

	private static void collect(GameObject root, string childName, System.Collections.Generic.List<TouchObject> list)
	{
		Transform t = root.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (child.name == childName)
			{
				TouchObject touch = child.GetComponent<TouchObject>();
				if (touch == null)
					touch = child.AddComponent<TouchObject>();
				if (child.GetComponent<Collider>() == null)
					child.AddComponent<BoxCollider>();
				list.Add(touch);
			}
			collect(child, childName, list);
		}
	}
}
