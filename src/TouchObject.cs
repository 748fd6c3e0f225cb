using UnityEngine;

/// <summary>
/// Reads the pointer and picks the nearest enabled collider under it. A press on this object's
/// own collider is a touch; a release on the same collider after it is a tap. Input is ignored
/// while this object or an ObjBase above it is frozen.
/// </summary>
public class TouchObject : ObjBase
{
	public static readonly Vector2 NULL_VECTOR2 = new Vector2(-100000f, -100000f);

	public System.Action onTapActionExtern;
	public System.Action onTouchActionExtern;
	public System.Action<int> onTapActionExternId;
	public System.Action<int> onTouchActionExternId;
	public string onTapMessage;
	public bool onTapMessageOn = true;

	private bool touched;

	private static int pickFrame = -1;
	private static GameObject picked;

	void Update()
	{
		if (isFrozen())
		{
			touched = false;
			return;
		}
		Update_Touch();
		Update_This();
	}

	private void Update_Touch()
	{
		if (Input.GetMouseButtonDown(0) && pick() == gameObject)
		{
			touched = true;
			onTouchAction();
			if (onTouchActionExtern != null)
				onTouchActionExtern();
			if (onTouchActionExternId != null)
				onTouchActionExternId(gameObject.GetInstanceID());
		}
		if (Input.GetMouseButtonUp(0))
		{
			bool tap = touched && pick() == gameObject;
			touched = false;
			if (tap)
				activateOnTap();
		}
	}

	/// <summary>
	/// The object whose collider is nearest under the pointer this frame, or null.
	/// </summary>
	protected static GameObject pick()
	{
		if (pickFrame != Time.frameCount || picked == null)
		{
			pickFrame = Time.frameCount;
			picked = null;
			Camera cam = Camera.main;
			RaycastHit hit;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
				picked = hit.collider.gameObject;
		}
		return picked;
	}

	protected virtual void Update_This()
	{
	}

	protected virtual void onTapAction()
	{
	}

	protected virtual void onTouchAction()
	{
	}

	/// <summary>
	/// The tap behaviour: onTapAction, the external callbacks and, when on, onTapMessage.
	/// </summary>
	protected void activateOnTap()
	{
		onTapAction();
		if (onTapActionExtern != null)
			onTapActionExtern();
		if (onTapActionExternId != null)
			onTapActionExternId(gameObject.GetInstanceID());
		if (onTapMessageOn)
			SendMessage(onTapMessage);
	}

	/// <summary>
	/// The pointer in screen pixels, or NULL_VECTOR2 when nothing is pressed.
	/// </summary>
	public static Vector2 getTouchPointScreen()
	{
		if (!Input.GetMouseButton(0))
			return NULL_VECTOR2;
		return Input.mousePosition;
	}

	/// <summary>
	/// The pointer in world units, or NULL_VECTOR2 when nothing is pressed.
	/// </summary>
	public static Vector2 getTouchPoint()
	{
		Vector2 point = getTouchPointScreen();
		if (point == NULL_VECTOR2)
			return NULL_VECTOR2;
		return Camera.main.ScreenToWorldPoint(point);
	}

	/// <summary>
	/// A pixel distance on the screen in world units.
	/// </summary>
	public static float screenToWorldY(float screenY)
	{
		return screenY * 2f * Camera.main.orthographicSize / Screen.height;
	}
}
