// Stand-in for the Unity engine: box and sphere colliders, ray and sphere casts against enabled
// colliders of active objects, and rigidbodies that get OnCollisionEnter when their colliders
// start to overlap another collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 originValue;
		Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction)
		{
			originValue = origin;
			directionValue = direction.normalized;
		}

		public Vector3 origin { get { return originValue; } }
		public Vector3 direction { get { return directionValue; } }
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;

		public Collider collider { get { return hitCollider; } }
	}

	public class Collider : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		internal bool Active
		{
			get { return isEnabled && !destroyed && gameObject.activeInHierarchy; }
		}

		/// <summary>World-space box around the collider.</summary>
		internal virtual void GetBox(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
		}

		/// <summary>Distance along the ray to the collider grown by radius, or -1.</summary>
		internal virtual float Cast(Ray ray, float radius)
		{
			Vector3 min, max;
			GetBox(out min, out max);
			Vector3 grow = Vector3.one * radius;
			return Physics.RayBox(ray, min - grow, max + grow);
		}

		/// <summary>
		/// Shapes are compared here only by their world boxes, so two spheres whose boxes meet at a
		/// corner count as touching, which Unity's exact shape test would not report.
		/// </summary>
		internal bool Overlaps(Collider other)
		{
			Vector3 aMin, aMax, bMin, bMax;
			GetBox(out aMin, out aMax);
			other.GetBox(out bMin, out bMax);
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			isEnabled = ((Collider)original).isEnabled;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// The box ignores the transform's rotation and stays aligned with the world axes, unlike a
		/// Unity BoxCollider, which turns with its object.
		/// </summary>
		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(center, scale);
			Vector3 s = Vector3.Scale(size, scale);
			Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
			min = c - half;
			max = c + half;
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			base.CopyFrom(original, map);
			center = ((BoxCollider)original).center;
			size = ((BoxCollider)original).size;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 WorldCenter
		{
			get { return transform.position + Vector3.Scale(center, transform.lossyScale); }
		}

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 r = Vector3.one * WorldRadius;
			min = WorldCenter - r;
			max = WorldCenter + r;
		}

		internal override float Cast(Ray ray, float castRadius)
		{
			Vector3 toCenter = WorldCenter - ray.origin;
			float along = Vector3.Dot(toCenter, ray.direction);
			float r = WorldRadius + castRadius;
			float d2 = toCenter.sqrMagnitude - along * along;
			if (d2 > r * r)
				return -1;
			float t = along - (float)Math.Sqrt(r * r - d2);
			if (t < 0)
				t = along + (float)Math.Sqrt(r * r - d2) >= 0 ? 0 : -1;
			return t;
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			base.CopyFrom(original, map);
			center = ((SphereCollider)original).center;
			radius = ((SphereCollider)original).radius;
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeAll = 126
	}

	public class Collision
	{
		readonly Collider other;

		internal Collision(Collider other)
		{
			this.other = other;
		}

		public Collider collider { get { return other; } }
		public GameObject gameObject { get { return other.gameObject; } }
	}

	/// <summary>Moves nothing; it reports contacts of its object's colliders with other colliders.</summary>
	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public float sleepThreshold = 0.005f;
		bool sleeping;
		readonly HashSet<Collider> contacts = new HashSet<Collider>();

		public void Sleep()
		{
			sleeping = true;
		}

		public void WakeUp()
		{
			sleeping = false;
		}

		public bool IsSleeping()
		{
			return sleeping;
		}

		/// <summary>New overlaps raise OnCollisionEnter unless the body sleeps; contacts are tracked either way.</summary>
		internal override void EngineUpdate(float deltaTime)
		{
			Collider[] own = gameObject.GetComponentsInChildren<Collider>(false);
			HashSet<Collider> now = new HashSet<Collider>();
			foreach (Collider other in PlayerLoop.Colliders())
			{
				if (Array.IndexOf(own, other) >= 0)
					continue;
				foreach (Collider mine in own)
				{
					if (mine.Active && mine.Overlaps(other))
					{
						now.Add(other);
						break;
					}
				}
			}
			foreach (Collider other in now)
			{
				// Only this body's object gets OnCollisionEnter, whereas Unity also sends it to
				// the other object; nothing here sends OnCollisionStay or OnCollisionExit.
				if (!contacts.Contains(other) && !sleeping && !destroyed)
					gameObject.SendMessage("OnCollisionEnter", new Collision(other), SendMessageOptions.DontRequireReceiver);
			}
			contacts.Clear();
			contacts.UnionWith(now);
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			Rigidbody source = (Rigidbody)original;
			useGravity = source.useGravity;
			constraints = source.constraints;
			sleepThreshold = source.sleepThreshold;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray, 0, float.PositiveInfinity, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray, 0, maxDistance, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo)
		{
			return Cast(ray, radius, float.PositiveInfinity, out hitInfo);
		}

		/// <summary>The nearest enabled collider of an active object along the ray.</summary>
		static bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in PlayerLoop.Colliders())
			{
				float d = c.Cast(ray, radius);
				if (d >= 0 && d <= maxDistance && d < best)
				{
					best = d;
					hitInfo.hitCollider = c;
				}
			}
			return hitInfo.hitCollider != null;
		}

		/// <summary>Slab test: distance to the box along the ray, 0 from inside, -1 for a miss.</summary>
		internal static float RayBox(Ray ray, Vector3 min, Vector3 max)
		{
			float tMin = 0, tMax = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return -1;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
					return -1;
			}
			// A ray that starts inside a box gets distance 0 and counts as a hit here, while
			// Unity's raycasts do not detect a collider that contains the ray's origin.
			return tMin;
		}
	}
}
