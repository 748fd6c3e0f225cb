using UnityEngine;

/// <summary>
/// The parent gate: it shows a code in words for a grown-up to enter on its digit buttons. The
/// right code runs the success action, a wrong one the cancel action.
/// </summary>
public class MenuEnterCode : Menu
{
	const int CODE_LENGTH = 3;
	static readonly string[] digitsRu = { "ноль", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
	static readonly string[] digitsEn = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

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
		StringLocalized words = new StringLocalized { ru = "", en = "" };
		for (int i = 0; i < CODE_LENGTH; i++)
		{
			int digit = Random.Range(1, 10);
			menu.code += digit;
			words.ru += (i > 0 ? " " : "") + digitsRu[digit];
			words.en += (i > 0 ? " " : "") + digitsEn[digit];
		}
		MenuClass.SetText(menu.gameObject, "txt-code", words);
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
