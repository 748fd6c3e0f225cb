// Stand-in for the Unity engine: Transform (position through parent position and scale; rotation
// is carried but is always the identity in these scripts).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Vector3 localPos = Vector3.zero;
		Vector3 localScaleValue = Vector3.one;
		Quaternion rotationValue = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
		}

		public Vector3 position
		{
			// The parent's rotation is ignored here, unlike Unity, which also rotates the scaled
			// local offset by it.
			get { return parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos); }
			set { localPos = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale); }
		}

		public Quaternion rotation
		{
			// A plain value that parents and children don't combine; in Unity this is the world
			// rotation, built from the parent chain.
			get { return rotationValue; }
			set { rotationValue = value; }
		}

		/// <summary>Setting the parent keeps the world position and scale, like SetParent(parent, true).</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform)
				return;
			Vector3 worldPos = position;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			Attach(newParent);
			if (worldPositionStays)
			{
				localScaleValue = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
				position = worldPos;
			}
			if (wasActive != gameObject.activeInHierarchy)
				PlayerLoop.OnActiveChanged(gameObject, !wasActive);
		}

		internal void SetParentLocal(Transform newParent, Vector3 localPosition, Vector3 localScale)
		{
			Attach(newParent);
			localPos = localPosition;
			localScaleValue = localScale;
		}

		internal void Attach(Transform newParent)
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
		}

		static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
	}
}
