using UnityEngine;

/// <summary>
/// A text on screen: it holds the text in both languages and shows, after redraw, the one of the
/// current language.
/// </summary>
public class ObjectText : MonoBehaviour
{
	public string txt = "";
	private StringLocalized text = new StringLocalized();

	public void setTextAll(string str)
	{
		text = new StringLocalized { ru = str, en = str };
	}

	public void setText(StringLocalized str)
	{
		text = str;
	}

	public void redraw()
	{
		txt = text == null ? "" : text.getString();
	}
}
