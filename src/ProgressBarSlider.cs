using UnityEngine;

/// <summary>
/// A slider along a bar of the given width: the child "slider" moves from the left end at 0 to the
/// right end at max.
/// </summary>
public class ProgressBarSlider : MonoBehaviour
{
	public float width = 500f;
	public int max;
	public int count;

	public void Init(int max, int value)
	{
		this.max = max;
		SetCount(value);
	}

	public void SetCount(int value)
	{
		count = value;
		GameObject slider = ObjBase.findWithNameDeep(gameObject, "slider");
		if (slider != null)
		{
			Vector3 pos = slider.transform.localPosition;
			pos.x = width * ((max > 0 ? Mathf.Clamp01((float)count / max) : 0) - 0.5f);
			slider.transform.localPosition = pos;
		}
	}
}
