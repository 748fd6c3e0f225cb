using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the game's components: the persistent ROOT object and the message bus through it,
/// lookups by name, audio, animation and alpha helpers, and freezing.
/// </summary>
public class ObjBase : MonoBehaviour
{
	/// <summary>
	/// The one object that outlives scene loads; every Game parents itself under it. Null until
	/// initROOT.
	/// </summary>
	public static GameObject ROOT;

	private bool frozenThis;
	private List<AnimationData> animationSets;

	protected bool frozen
	{
		get { return frozenThis; }
	}

	/// <summary>
	/// Creates ROOT on first use and starts what lives with it: the darkness overlay, billing and
	/// the ad providers, which cache the first interstitial.
	/// </summary>
	protected void initROOT()
	{
		if (ROOT != null)
			return;
		ROOT = new GameObject("ROOT");
		DontDestroyOnLoad(ROOT);
		ROOT.AddComponent<ROOT>();
		PUBLIC.initDarkness();
		IAB.Init();
		BANNER.RequestInterstitial();
	}

	/// <summary>
	/// Broadcasts a message string through ROOT to every CatchMessage; null and empty messages are
	/// ignored.
	/// </summary>
	public new void SendMessage(string message)
	{
		if (string.IsNullOrEmpty(message))
			return;
		PUBLIC.SendMessageDown(message);
	}

	protected virtual void CatchMessage(string message)
	{
	}

	protected static void CatchMessage(ObjBase obj, string message)
	{
		obj.CatchMessage(message);
	}

	protected GameObject findWithNameDeep(string name)
	{
		return findWithNameDeep(gameObject, name);
	}

	/// <summary>
	/// The first descendant of root with that name, depth first, inactive ones included; or null.
	/// </summary>
	public static GameObject findWithNameDeep(GameObject root, string name)
	{
		Transform t = root.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (child.name == name)
				return child;
			GameObject found = findWithNameDeep(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	protected GameObject[] findWithNameDeepSet(string name)
	{
		List<GameObject> list = new List<GameObject>();
		collectWithName(gameObject, name, list);
		return list.ToArray();
	}

	private static void collectWithName(GameObject root, string name, List<GameObject> list)
	{
		Transform t = root.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (child.name == name)
				list.Add(child);
			collectWithName(child, name, list);
		}
	}

	/// <summary>
	/// The direct children of root's descendant named containerName; empty when there is none.
	/// </summary>
	public static GameObject[] GetChilds(GameObject root, string containerName)
	{
		GameObject container = findWithNameDeep(root, containerName);
		if (container == null)
			return new GameObject[0];
		GameObject[] childs = new GameObject[container.transform.childCount];
		for (int i = 0; i < childs.Length; i++)
			childs[i] = container.transform.GetChild(i).gameObject;
		return childs;
	}

	protected void Delete()
	{
		Delete(gameObject);
	}

	public static void Delete(GameObject obj)
	{
		if (obj != null)
			Destroy(obj);
	}

	/// <summary>
	/// Plays the clip on this object's AudioSource, added when missing; the saved sound setting
	/// mutes it. A null clip plays nothing.
	/// </summary>
	public void playAudio(AudioClip clip)
	{
		if (clip == null)
			return;
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.mute = !ACCOUNT.GetSoundState();
		source.Play();
	}

	public void playAnimation(AnimationClip clip)
	{
		Animation anim = GetComponent<Animation>();
		if (anim == null)
			anim = gameObject.AddComponent<Animation>();
		PlayAnimation(anim, clip);
	}

	/// <summary>
	/// Plays a random clip of the set; each set keeps its own Randomizer.
	/// </summary>
	public void playAnimation(ref AnimationClip[] clips)
	{
		if (clips == null || clips.Length == 0)
			return;
		if (animationSets == null)
			animationSets = new List<AnimationData>();
		AnimationData data = null;
		foreach (AnimationData d in animationSets)
		{
			if (d.clips == clips)
				data = d;
		}
		if (data == null)
		{
			data = new AnimationData();
			data.clips = clips;
			data.rnd = new Randomizer(clips.Length);
			animationSets.Add(data);
		}
		playAnimation(clips[data.rnd.GetRandom()]);
	}

	public static void PlayAnimation(Animation anim, AnimationClip clip)
	{
		PlayAnimation(anim, clip, -1);
	}

	/// <summary>
	/// Plays the clip from its start; a positive time keeps it looping for that long, until the
	/// caller plays the next clip.
	/// </summary>
	public static void PlayAnimation(Animation anim, AnimationClip clip, float time)
	{
		if (clip == null)
			return;
		SetAnimation(anim, clip);
		AnimationState state = anim[clip.name];
		state.time = 0;
		state.wrapMode = time > 0 ? WrapMode.Loop : WrapMode.Default;
		anim.Play(clip.name);
	}

	protected static void SetAnimation(Animation anim, AnimationClip clip)
	{
		if (anim.GetClip(clip.name) == null)
			anim.AddClip(clip, clip.name);
		anim.clip = clip;
	}

	/// <summary>
	/// Sets the playback speed of the default clip; 0 freezes it.
	/// </summary>
	public static void SetAnimationSpeed(Animation anim, float speed)
	{
		SetAnimation(anim, anim.clip);
		anim[anim.clip.name].speed = speed;
	}

	/// <summary>
	/// Sets the alpha of every renderer of obj and its children, the alpha iTween fades.
	/// </summary>
	public static void SetAlpha(GameObject obj, float alpha)
	{
		if (obj == null)
			return;
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
		{
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
		}
	}

	protected void SetAlpha(float alpha)
	{
		SetAlpha(gameObject, alpha);
	}

	protected void flip()
	{
		flip(gameObject);
	}

	/// <summary>
	/// Mirrors obj by negating the x and z of its scale.
	/// </summary>
	protected static void flip(GameObject obj)
	{
		Vector3 scale = obj.transform.localScale;
		obj.transform.localScale = new Vector3(-scale.x, scale.y, -scale.z);
	}

	public void freeze()
	{
		frozenThis = true;
	}

	public void unfreeze()
	{
		frozenThis = false;
	}

	/// <summary>
	/// True while this object or one of the ObjBase objects above it is frozen.
	/// </summary>
	protected bool isFrozen()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			foreach (ObjBase obj in t.GetComponents<ObjBase>())
			{
				if (obj.frozenThis)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the sprites of a freshly instantiated object.
	/// </summary>
	protected static void RedrawSprite(GameObject obj)
	{
		foreach (Sprite2D sprite in obj.GetComponentsInChildren<Sprite2D>(true))
			sprite.UpdateMesh();
		foreach (SpriteTextureMap2D sprite in obj.GetComponentsInChildren<SpriteTextureMap2D>(true))
			sprite.setPictureName(sprite.pictureName);
	}
}


/// <summary>
/// Pairs a clip with its start time.
/// </summary>
internal class AudioData
{
		public AudioClip clip;
		public float startTime;
}

internal class AnimationData
{
		public AnimationClip[] clips;
		public Randomizer rnd;
}
