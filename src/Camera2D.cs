/*
 * Keeps the attached camera orthographic with a size of half the smaller static target dimension,
 * checked every frame so changes to targetWidth or targetHeight apply on the next frame; 1024 by
 * 768 gives 384.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
internal class Camera2D : MonoBehaviour
 {
	public static int targetWidth = 1024;
	public static int targetHeight = 768;
 	
	void Awake()
	{
		GetComponent<Camera>().orthographic = true;
		
		SetUniform();
	}
	
	
	void Update()
	{
		SetUniform();
	}

	float getTargetScreenWidth()
	{
		return targetWidth;
	}
		
	float getTargetScreenHeight()
	{
		return targetHeight;
	}
	
	void SetUniform()
	{
		float viewSize = getViewSize();
		
		if(viewSize != GetComponent<Camera>().orthographicSize)
		{
			GetComponent<Camera>().orthographicSize = viewSize;	
		}
	}
	
	public float getViewSize()
	{
		return Mathf.Min(getTargetScreenHeight(), getTargetScreenWidth()) / 2;
	}
}
