using UnityEngine;

/// <summary>
/// Reports each object that starts touching this object's collider.
/// </summary>
public class ObjectCollider : ObjBase
{
	public System.Action<GameObject> onCollision;

	void Awake()
	{
		if (GetComponent<Rigidbody>() == null)
		{
			Rigidbody body = gameObject.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = true;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (onCollision != null)
			onCollision(collision.collider.gameObject);
	}
}
