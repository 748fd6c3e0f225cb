// Stand-in for the iTween animation plugin: the members src/ calls (Hash, MoveTo, ScaleTo, FadeTo,
// FadeFrom, Stop), written from their callers. A tween is an iTween component on the target that
// moves the position (world, or local with "islocal"), the localScale or the alpha of every
// renderer's material under the target over "time" seconds of Time.deltaTime, then calls
// "oncomplete" by name on "oncompletetarget" with "oncompleteparams" passed through unchanged.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind
	{
		Move,
		Scale,
		Fade
	}

	enum Ease
	{
		Linear,
		EaseInExpo,
		EaseOutExpo
	}

	/// <summary>Frame times summed in float may fall short of the duration by a rounding error.</summary>
	const float TimeEpsilon = 0.0001f;

	// All state is private and unserialized: a copy made by Instantiate has none of it, and drops the
	// tween instead of running it.
	bool configured;
	bool begun;
	bool stopped;
	Kind kind;
	Ease ease;
	float duration;
	float elapsed;
	bool isLocal;
	Vector3 vectorFrom;
	Vector3 vectorTo;
	float alphaTo;
	Renderer[] renderers;
	float[] alphaFrom;
	float[] alphaEnd;
	string onComplete;
	GameObject onCompleteTarget;
	object onCompleteParams;

	/// <summary>Alternating keys and values become a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
			throw new ArgumentException("iTween.Hash needs an even number of arguments (key, value pairs).");
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Keys: position, time, islocal, easetype, oncomplete, oncompletetarget, oncompleteparams.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (!args.Contains("position"))
		{
			Debug.LogError("iTween.MoveTo needs a \"position\".");
			return;
		}
		Vector3 position = ReadVector(args, "position");
		iTween tween = Launch(target, Kind.Move, args);
		tween.isLocal = ReadBool(args, "islocal");
		tween.vectorTo = position;
	}

	/// <summary>World position, default easing, no callback.</summary>
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	/// <summary>Tweens localScale to "scale"; "islocal" has no effect here.</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		if (!args.Contains("scale"))
		{
			Debug.LogError("iTween.ScaleTo needs a \"scale\".");
			return;
		}
		Vector3 scale = ReadVector(args, "scale");
		iTween tween = Launch(target, Kind.Scale, args);
		tween.vectorTo = scale;
	}

	/// <summary>Fades the object and its children from their current alpha to alpha, default easing.</summary>
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		FadeTo(target, Hash("alpha", alpha, "time", time));
	}

	/// <summary>Keys: alpha (any number, int 0 included), time, easetype and the callback keys.</summary>
	public static void FadeTo(GameObject target, Hashtable args)
	{
		float alpha = ReadFloat(args, "alpha", 0f);
		iTween tween = Launch(target, Kind.Fade, args);
		tween.alphaTo = alpha;
	}

	/// <summary>Sets the alpha at once, then fades each renderer back to the alpha it had.</summary>
	public static void FadeFrom(GameObject target, float alpha, float time)
	{
		iTween tween = Launch(target, Kind.Fade, Hash("time", time));
		Renderer[] found = target.GetComponentsInChildren<Renderer>(true);
		tween.renderers = found;
		tween.alphaEnd = new float[found.Length];
		for (int i = 0; i < found.Length; i++)
		{
			tween.alphaEnd[i] = found[i].material.color.a;
			SetAlpha(found[i], alpha);
		}
	}

	/// <summary>Kills every tween on the target without callbacks; a destroyed target is ignored.</summary>
	public static void Stop(GameObject target)
	{
		Stop(target, false);
	}

	/// <summary>Also kills the tweens of the target's children when includechildren is set.</summary>
	public static void Stop(GameObject target, bool includechildren)
	{
		if (target == null)
			return;
		iTween[] tweens = includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
		foreach (iTween tween in tweens)
			tween.Kill();
	}

	/// <summary>Replaces a running tween of the same kind and adds the new one, which begins on its first frame.</summary>
	static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null)
			throw new ArgumentNullException("target", "iTween needs a live target GameObject.");
		float duration = ReadFloat(args, "time", 1f);
		Ease ease = ReadEase(args);
		GameObject receiver = args["oncompletetarget"] as GameObject;
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.configured && running.kind == kind)
				running.Kill();
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.duration = duration;
		tween.ease = ease;
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = ReferenceEquals(receiver, null) ? target : receiver;
		tween.onCompleteParams = args["oncompleteparams"];
		tween.configured = true;
		return tween;
	}

	void Kill()
	{
		if (stopped)
			return;
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (stopped)
			return;
		if (!configured)
		{
			Kill();
			return;
		}
		if (!begun)
			Begin();
		elapsed += Time.deltaTime;
		if (elapsed + TimeEpsilon >= duration)
		{
			ApplyEnd();
			Complete();
			return;
		}
		Apply(Evaluate(ease, elapsed / duration));
	}

	/// <summary>Start values are read when the tween begins to run, as iTween reads them on Start.</summary>
	void Begin()
	{
		begun = true;
		switch (kind)
		{
			case Kind.Move:
				vectorFrom = isLocal ? transform.localPosition : transform.position;
				break;
			case Kind.Scale:
				vectorFrom = transform.localScale;
				break;
			case Kind.Fade:
				if (renderers == null)
				{
					renderers = GetComponentsInChildren<Renderer>(true);
					alphaEnd = new float[renderers.Length];
					for (int i = 0; i < renderers.Length; i++)
						alphaEnd[i] = alphaTo;
				}
				alphaFrom = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
					alphaFrom[i] = renderers[i] != null ? renderers[i].material.color.a : 0f;
				break;
		}
	}

	void Apply(float t)
	{
		switch (kind)
		{
			case Kind.Move:
				SetPosition(vectorFrom + (vectorTo - vectorFrom) * t);
				break;
			case Kind.Scale:
				transform.localScale = vectorFrom + (vectorTo - vectorFrom) * t;
				break;
			case Kind.Fade:
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] != null)
						SetAlpha(renderers[i], alphaFrom[i] + (alphaEnd[i] - alphaFrom[i]) * t);
				}
				break;
		}
	}

	void ApplyEnd()
	{
		switch (kind)
		{
			case Kind.Move:
				SetPosition(vectorTo);
				break;
			case Kind.Scale:
				transform.localScale = vectorTo;
				break;
			case Kind.Fade:
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] != null)
						SetAlpha(renderers[i], alphaEnd[i]);
				}
				break;
		}
	}

	/// <summary>The tween removes itself first, so the callback may stop or restart tweens on this object.</summary>
	void Complete()
	{
		Kill();
		if (string.IsNullOrEmpty(onComplete) || onCompleteTarget == null)
			return;
		onCompleteTarget.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
	}

	void SetPosition(Vector3 value)
	{
		if (isLocal)
			transform.localPosition = value;
		else
			transform.position = value;
	}

	static void SetAlpha(Renderer renderer, float alpha)
	{
		Color color = renderer.material.color;
		color.a = alpha;
		renderer.material.color = color;
	}

	/// <summary>Progress 0..1 through the easing curve; 0 and 1 map to 0 and 1.</summary>
	static float Evaluate(Ease ease, float t)
	{
		if (t <= 0f)
			return 0f;
		if (t >= 1f)
			return 1f;
		switch (ease)
		{
			case Ease.Linear:
				return t;
			case Ease.EaseInExpo:
				return (float)Math.Pow(2, 10 * (t - 1));
			default:
				return 1f - (float)Math.Pow(2, -10 * t);
		}
	}

	static Ease ReadEase(Hashtable args)
	{
		string name = args["easetype"] as string;
		if (name == null)
			return Ease.EaseOutExpo;
		switch (name.ToLowerInvariant())
		{
			case "linear":
				return Ease.Linear;
			case "easeinexpo":
				return Ease.EaseInExpo;
			case "easeoutexpo":
				return Ease.EaseOutExpo;
			default:
				Debug.LogWarning("iTween: easetype \"" + name + "\" is not supported here; easeOutExpo is used.");
				return Ease.EaseOutExpo;
		}
	}

	/// <summary>Numbers of any type (int 0, double, float) read as float.</summary>
	static float ReadFloat(Hashtable args, string key, float fallback)
	{
		object value = args[key];
		if (value == null)
			return fallback;
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	static bool ReadBool(Hashtable args, string key)
	{
		object value = args[key];
		return value is bool && (bool)value;
	}

	static Vector3 ReadVector(Hashtable args, string key)
	{
		object value = args[key];
		if (value is Vector2)
			return (Vector2)value;
		return (Vector3)value;
	}
}
