using UnityEngine;

/// <summary>
/// A sprite cut from its texture by a pixel rectangle; UpdateMesh applies a changed rectangle.
/// </summary>
public class Sprite2D : MonoBehaviour
{
	public Vector2 size = new Vector2(100, 100);
	public Rect textureCoords = new Rect(0, 0, 100, 100);
	private Rect meshCoords;

	public Rect TextureCoords
	{
		get { return textureCoords; }
		set { textureCoords = value; }
	}

	/// <summary>
	/// The rectangle the mesh shows, as of the last UpdateMesh.
	/// </summary>
	public Rect MeshCoords
	{
		get { return meshCoords; }
	}

	public Vector2 Size
	{
		get { return size; }
	}

	public Vector2 getSize()
	{
		return size;
	}

	public void UpdateMesh()
	{
		meshCoords = textureCoords;
	}
}
