/*
 * Finds a named descendant under root with ObjBase.findWithNameDeep and sets its text or picture,
 * doing nothing when the child or the needed component is missing.
 */
using UnityEngine;

/// <summary>
/// Helpers that fill the named parts of a menu or cell.
/// </summary>
public class MenuClass
{
	public static void SetText(GameObject root, string childName, string text)
	{
		ObjectText txt = getText(root, childName);
		if (txt != null)
		{
			// The same string goes into both languages, so it shows in whatever the language is.
			txt.setTextAll(text);
			txt.redraw();
		}
	}

	public static void SetText(GameObject root, string childName, StringLocalized text)
	{
		ObjectText txt = getText(root, childName);
		if (txt != null)
		{
			txt.setText(text);
			// Without redraw the shown txt keeps its old value.
			txt.redraw();
		}
	}

	public static void SetPicture(GameObject root, string childName, string pictureName)
	{
		GameObject obj = ObjBase.findWithNameDeep(root, childName);
		if (obj != null && obj.GetComponent<SpriteTextureMap2D>() != null)
			obj.GetComponent<SpriteTextureMap2D>().setPictureName(pictureName);
	}

	private static ObjectText getText(GameObject root, string childName)
	{
		GameObject obj = ObjBase.findWithNameDeep(root, childName);
		return obj == null ? null : obj.GetComponent<ObjectText>();
	}
}
