/*
 * Fits the background and decorations to the screen's height-to-width ratio once at Start: objects
 * found as tracery-3 and page-bg are stretched vertically, and tracery-1 and tracery-2 are moved
 * by the height that stretch adds.
 */
using UnityEngine;

public class Border : ObjBase 
{
	void Start () 
	{
		Resize();
	}

	private void Resize () 
	{
		foreach(GameObject obj in findWithNameDeepSet("tracery-3"))
		{
			fitSize(obj);
		}
		
		fitSize(findWithNameDeep("page-bg"));

		shift(findWithNameDeep("tracery-1"));
		shift(findWithNameDeep("tracery-2"));
	}

	void fitSize(GameObject obj)
	{
		Vector3 scale = obj.transform.localScale;

		float aspect = (float)Screen.height/(float)Screen.width;
		
		// Example: 1920 high by 1080 wide gives aspect 1.7778 and scaleY 1.3333.
		float scaleY = aspect / 1.3333334f;

		obj.transform.localScale = new Vector3(scale.x, scale.y * scaleY, scale.z);
	}

	void shift(GameObject obj)
	{
		float aspect = (float)Screen.height/(float)Screen.width;
		float scaleY = aspect / 1.3333334f;

		float realY = TouchObject.screenToWorldY(Screen.height/2f);
		float scaledY = realY / scaleY;

		// Example: realY 400 and scaleY 1.3333 give scaledY 300, so the object moves 100 units up,
		// or down when it sits below its parent's origin.
		float deltaY = realY - scaledY;
		
		Debug.Log("" + Camera2D.targetHeight + " real=" + Screen.height + " targetY=" + scaledY + " realY=" + realY);
		
		Vector3 shift = deltaY * Vector3.up;
		if(obj.transform.localPosition.y < 0)
		{
			shift = deltaY * Vector3.down;
		}

		obj.transform.localPosition += shift; 
	}
}
