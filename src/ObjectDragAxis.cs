using UnityEngine;

/// <summary>
/// A drag held to the allowed steps: from its base position along one of dragToSet, up to the
/// step's length. The game decides on release where it goes.
/// </summary>
public class ObjectDragAxis : ObjectDrag
{
	public Vector3 dragTo;
	public Vector3[] dragToSet = new Vector3[0];

	public void resetBasePosition()
	{
		basePosition = transform.localPosition;
	}

	protected override Vector3 constrain(Vector3 pos)
	{
		Vector3 local = pos - transform.position + transform.localPosition;
		Vector3 offset = local - basePosition;
		Vector3 best = Vector3.zero;
		foreach (Vector3 step in dragToSet)
		{
			if (step.magnitude <= 0)
				continue;
			float along = Mathf.Clamp(Vector3.Dot(offset, step.normalized), 0, step.magnitude);
			if (along > best.magnitude)
				best = step.normalized * along;
		}
		Vector3 result = basePosition + best;
		result.z = transform.localPosition.z;
		return pos - local + result;
	}

	protected override bool autoBack()
	{
		return false;
	}
}
