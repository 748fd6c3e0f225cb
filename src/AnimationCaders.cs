/*
 * Steps a Sprite2D through frames laid out on one texture sheet by moving its TextureCoords each
 * frame. It advances speed frames per second and wraps to frame 0 after cadersNumber frames.
 */
using UnityEngine;

[RequireComponent (typeof(Sprite2D)) ]

public class AnimationCaders : MonoBehaviour {
	public Vector2 texSize = new Vector2(512,512);
	public int cadersNumber = 1;
	public int cadersPadding = 2;
	public int speed = 10;
	
	/// <summary>
	/// Coordinates of frame 0, captured in Start; every other frame is an offset from them.
	/// </summary>
	private Rect firstTexCoords;
	
	float currFrame = 0;
	
	Sprite2D spr = null;
	// Use this for initialization
	void Start () {
		print("Animation start!");
		spr = gameObject.GetComponent<Sprite2D>();
		if(spr!=null)
		{
			firstTexCoords = spr.TextureCoords;
			print(spr.name);
		}
		else
		{
			print("no sprite2D!");
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(spr != null)
		{
			int frame = (int)currFrame;
			// Frames run left to right, then wrap to the next row. For example, texSize.x 512 and
			// a 100-wide sprite give 5 per row, so frame 7 is row 1, column 2, at x offset 2 *
			// (100 + cadersPadding).
			int picsOnLine = (int)(texSize.x / spr.Size.x);
			float line = Mathf.Floor(frame/picsOnLine);
			float position = frame - picsOnLine*line;
			float xTex = firstTexCoords.x+position*(spr.Size.x+cadersPadding);
			float yTex = firstTexCoords.y+line*(spr.Size.y+cadersPadding);
			float widthTex = firstTexCoords.width;
			float heightTex = firstTexCoords.height;
			spr.TextureCoords = new Rect(xTex,yTex,widthTex,heightTex);
			spr.UpdateMesh();
			currFrame += speed*Time.deltaTime;
			if(currFrame >= cadersNumber)
			{
				// Resetting to 0 drops any fractional overshoot past the last frame.
				currFrame= 0;
			}
		}
	}
}
