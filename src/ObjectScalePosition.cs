using UnityEngine;

/// <summary>
/// Scales the object from its start scale to scaleTo as it nears posTo.
/// </summary>
public class ObjectScalePosition : ObjBase
{
	public bool startFromCurrentPos = true;
	public Vector3 scaleTo = Vector3.one;
	public Vector3 posTo;

	private Vector3 posFrom;
	private Vector3 scaleFrom;

	void Start()
	{
		if (startFromCurrentPos)
			ResetFrom();
	}

	public void ResetFrom()
	{
		posFrom = transform.position;
		scaleFrom = transform.localScale;
	}

	void Update()
	{
		float full = ((Vector2)(posTo - posFrom)).magnitude;
		float left = ((Vector2)(posTo - transform.position)).magnitude;
		float k = full > 0 ? 1 - Mathf.Clamp01(left / full) : 1;
		transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, k);
	}
}
