using UnityEngine;

/// <summary>
/// A pulse: the scale grows to scaleTo times its own and back in scaleTime seconds, once or in a
/// loop.
/// </summary>
public class ObjectScale : ObjBase
{
	public bool startOnAwake;
	public bool loop;
	public float scaleTo = 1.1f;
	public float scaleTime = 1f;

	private Vector3 baseScale;
	private float startTime = -1;

	void Start()
	{
		baseScale = transform.localScale;
		if (startOnAwake)
			Play();
	}

	public void Play()
	{
		startTime = Time.time;
	}

	void Update()
	{
		if (startTime < 0)
			return;
		float phase = (Time.time - startTime) / scaleTime;
		if (phase >= 1)
		{
			if (loop)
			{
				startTime += scaleTime * Mathf.Floor(phase);
				phase -= Mathf.Floor(phase);
			}
			else
			{
				startTime = -1;
				transform.localScale = baseScale;
				return;
			}
		}
		float k = 1 + (scaleTo - 1) * (float)System.Math.Sin(Mathf.PI * phase);
		transform.localScale = baseScale * k;
	}
}
