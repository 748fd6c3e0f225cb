using UnityEngine;

/// <summary>
/// Builds text objects in a font given by its material and texture names.
/// </summary>
public class FONT
{
	public enum Align { LEFT, CENTER, RIGHT }
	public enum VAlign { TOP, MIDDLE, BOTTOM }

	/// <summary>
	/// A new object that shows text at fontSize, aligned as asked; width is the letter width in
	/// percent of the size.
	/// </summary>
	public static GameObject getText(int fontSize, string materialName, string textureName, Align align, VAlign valign, int width, string text)
	{
		GameObject obj = new GameObject("text-" + text);
		Material material = new Material((Shader)null);
		material.name = materialName;
		material.mainTexture = new Texture2D(fontSize * width / 100, fontSize);
		material.mainTexture.name = textureName;
		obj.AddComponent<MeshRenderer>().material = material;
		ObjectText txt = obj.AddComponent<ObjectText>();
		txt.setTextAll(text);
		txt.redraw();
		return obj;
	}
}
