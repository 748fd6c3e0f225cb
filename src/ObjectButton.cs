using UnityEngine;

/// <summary>
/// A toggle button: a tap switches its state, then onTap runs. An "off" button is dimmed.
/// </summary>
public class ObjectButton : TouchObject
{
	private bool state = true;

	void Start()
	{
		Init();
	}

	protected virtual void Init()
	{
	}

	protected virtual void onTap()
	{
	}

	protected override void onTapAction()
	{
		SetState(!state);
		onTap();
	}

	public void SetState(bool on)
	{
		state = on;
		SetAlpha(on ? 1f : 0.3f);
	}

	public bool GetState()
	{
		return state;
	}
}
