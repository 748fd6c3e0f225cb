// Stand-in for the Unity engine: an orthographic camera looking along +z, with the screen/world
// conversions the scripts use.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;

		/// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in PlayerLoop.objects)
				{
					if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy)
						continue;
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled)
						return camera;
				}
				return null;
			}
		}

		float halfWidth
		{
			get { return orthographicSize * Screen.width / Screen.height; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			return new Vector3(Screen.width / 2f + d.x / halfWidth * Screen.width / 2f, Screen.height / 2f + d.y / orthographicSize * Screen.height / 2f, d.z);
		}

		/// <summary>z of the point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width / 2f) / (Screen.width / 2f) * halfWidth, c.y + (position.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, Vector3.forward);
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			Camera source = (Camera)original;
			enabled = source.enabled;
			orthographic = source.orthographic;
			orthographicSize = source.orthographicSize;
			nearClipPlane = source.nearClipPlane;
		}
	}
}
