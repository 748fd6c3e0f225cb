using UnityEngine;

/// <summary>
/// Dragged by the pointer from a press on it, or from its first frame when it is added under a
/// pointer that is held or just let go (a drag copy made on a touch). Its base position is its
/// local position on that first frame, in its parent's space (the sliding puzzle compares it with
/// localPosition; the word game compares its x with the world x, the same where the word's
/// container stands at x 0). On release it reports, then springs back to the base position and
/// reports again.
/// </summary>
public class ObjectDrag : TouchObject
{
	public System.Action<int> onReleaseAction;
	public System.Action<int> onBackAction;
	public bool backForceOn;
	public float backTime = 0.2f;

	protected Vector3 basePosition;
	private bool drag;
	private Vector3 dragOffset;
	private bool backing;
	private Vector3 backFrom;
	private float backStart;

	void Start()
	{
		basePosition = transform.localPosition;
		if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && !isFrozen() && pick() == gameObject)
			startDrag();
	}

	protected override void onTouchAction()
	{
		startDrag();
	}

	private void startDrag()
	{
		drag = true;
		backing = false;
		dragOffset = transform.position - pointerWorld();
	}

	private static Vector3 pointerWorld()
	{
		return Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}

	protected override void Update_This()
	{
		if (drag)
		{
			Vector3 pos = pointerWorld() + dragOffset;
			pos.z = transform.position.z;
			transform.position = constrain(pos);
			if (!Input.GetMouseButton(0))
			{
				drag = false;
				if (onReleaseAction != null)
					onReleaseAction(gameObject.GetInstanceID());
				if (backForceOn || autoBack())
					goToBasePosition();
			}
		}
		else if (backing)
		{
			float k = backTime > 0 ? (Time.time - backStart) / backTime : 1;
			transform.localPosition = Vector3.Lerp(backFrom, basePosition, k);
			if (k >= 1)
			{
				backing = false;
				if (onBackAction != null)
					onBackAction(gameObject.GetInstanceID());
			}
		}
	}

	/// <summary>
	/// Where a drag to pos may go; a plain drag follows the pointer freely.
	/// </summary>
	protected virtual Vector3 constrain(Vector3 pos)
	{
		return pos;
	}

	/// <summary>
	/// Whether a release springs back by itself; backForceOn makes it always do.
	/// </summary>
	protected virtual bool autoBack()
	{
		return true;
	}

	public Vector3 getBasePosition()
	{
		return basePosition;
	}

	public void setBasePosition(Vector3 pos)
	{
		basePosition = pos;
	}

	public void goToBasePosition()
	{
		backing = true;
		backFrom = transform.localPosition;
		backStart = Time.time;
	}

	public bool IsDrag()
	{
		return drag;
	}
}
