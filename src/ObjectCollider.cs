using UnityEngine;

/// <summary>
/// Reports each object that starts touching this object's collider. An added body has no gravity
/// and is held in place, so it only reports the contacts.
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
			body.constraints = RigidbodyConstraints.FreezeAll;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (onCollision != null)
			onCollision(collision.collider.gameObject);
	}
}
