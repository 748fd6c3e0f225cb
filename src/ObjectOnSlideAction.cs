using UnityEngine;

/// <summary>
/// A stroke: the held pointer moving over the object by slideDistance pixels runs onSlideAction
/// once; the next stroke needs a new press.
/// </summary>
public class ObjectOnSlideAction : TouchObject
{
	public System.Action onSlideAction;
	public float slideDistance = 100f;

	private Vector2 lastPoint = NULL_VECTOR2;
	private float slid;
	private bool done;

	protected override void Update_This()
	{
		Vector2 point = getTouchPointScreen();
		if (point == NULL_VECTOR2)
		{
			lastPoint = NULL_VECTOR2;
			slid = 0;
			done = false;
			return;
		}
		if (lastPoint != NULL_VECTOR2 && pick() == gameObject)
			slid += (point - lastPoint).magnitude;
		lastPoint = point;
		if (!done && slid >= slideDistance)
		{
			done = true;
			if (onSlideAction != null)
				onSlideAction();
		}
	}
}
