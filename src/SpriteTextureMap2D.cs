using UnityEngine;

/// <summary>
/// A sprite that shows one named picture of its atlas. Missing art: the picture is a blank
/// placeholder texture that carries the name.
/// </summary>
public class SpriteTextureMap2D : MonoBehaviour
{
	public string pictureName;
	public Vector2 size = new Vector2(100, 100);

	public void setPictureName(string pictureName)
	{
		this.pictureName = pictureName;
		Texture2D texture = new Texture2D((int)size.x, (int)size.y);
		texture.name = pictureName;
		getRenderer().material.mainTexture = texture;
	}

	public void setAlpha(float alpha)
	{
		Renderer r = getRenderer();
		Color c = r.material.color;
		c.a = alpha;
		r.material.color = c;
	}

	public Vector2 getSize()
	{
		return size;
	}

	private Renderer getRenderer()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null)
			r = gameObject.AddComponent<MeshRenderer>();
		return r;
	}
}
