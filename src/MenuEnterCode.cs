using UnityEngine;

/// <summary>
/// The parent gate: it shows a code in words for a grown-up to enter on its digit buttons. The
/// right code runs the success action, a wrong one the cancel action.
/// </summary>
public class MenuEnterCode : Menu
{
	const int CODE_LENGTH = 3;
	static readonly string[] digitWords = { "ноль", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };

	private string code = "";
	private string entered = "";
	private System.Action onSuccess;
	private System.Action onCancel;

	public static void EnterCode(System.Action onSuccess, System.Action onCancel, string caption)
	{
		MenuEnterCode menu = PUBLIC.OpenMenu("MENU-ENTER-CODE").GetComponent<MenuEnterCode>();
		menu.onSuccess = onSuccess;
		menu.onCancel = onCancel;
		menu.SetText("txt-caption", caption);
		string words = "";
		for (int i = 0; i < CODE_LENGTH; i++)
		{
			int digit = Random.Range(1, 10);
			menu.code += digit;
			words += (i > 0 ? " " : "") + digitWords[digit];
		}
		menu.SetText("txt-code", words);
	}

	protected override void init()
	{
		for (int i = 0; i <= 9; i++)
		{
			int digit = i;
			attachTapAction(gameObject, "button-" + i, () => onDigit(digit));
		}
		onKillAction = onCancel;
	}

	private void onDigit(int digit)
	{
		entered += digit;
		SetText("txt-entered", entered);
		if (entered.Length < code.Length)
			return;
		onKillAction = entered == code ? onSuccess : onCancel;
		Close();
	}
}
