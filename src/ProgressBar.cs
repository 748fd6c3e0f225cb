using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bar of max slots filled up to count, with crosses on the slots of wrong answers. The child
/// "bar" is stretched to the filled part.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public int max;
	public float count;
	public List<int> crosses = new List<int>();

	public void Init(int max, float value)
	{
		this.max = max;
		crosses.Clear();
		SetCount(value);
	}

	public void SetCount(float value)
	{
		count = value;
		GameObject bar = ObjBase.findWithNameDeep(gameObject, "bar");
		if (bar != null)
		{
			Vector3 scale = bar.transform.localScale;
			scale.x = max > 0 ? count / max : 0;
			bar.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Marks slot index (0-based) as a wrong answer.
	/// </summary>
	public void SetCross(int index)
	{
		crosses.Add(index);
	}
}
