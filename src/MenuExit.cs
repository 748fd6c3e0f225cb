using UnityEngine;

/// <summary>
/// The exit dialog: yes quits the application, no closes the dialog and runs its kill action.
/// </summary>
public class MenuExit : Menu
{
	protected override void init()
	{
		attachTapAction(gameObject, "button-yes", Application.Quit);
		attachTapAction(gameObject, "button-no", Close);
	}

	public void SetOnKillAction(System.Action onKill)
	{
		onKillAction = onKill;
	}

	public void Activate()
	{
		gameObject.SetActive(true);
	}
}
