/*
 * Lets a physics body report what it hits and then pause. The getters find or add the Rigidbody
 * and Animation on first use; an added Rigidbody has no gravity, stays in its Z plane and turns
 * only about Z. Each collision passes the hit object's tag, or its parent's tag when untagged, to
 * onBump, then sleeps the body for one second until a coroutine wakes it.
 */
using UnityEngine;
using System.Collections;

public class GameRunNJump_Runner : ObjBase {

	public System.Action<string> onBump;

	Rigidbody rigidBody;
	Animation anime;

	void Start () {
		rigidBody = getRigidBody();
		anime = GetAnimation();
	}

	public Animation GetAnimation () {
		if (anime == null) {
			anime = gameObject.GetComponent<Animation>();
			if (anime == null)
				anime = gameObject.AddComponent<Animation>();
		}
		return anime;
	}
	
	Rigidbody getRigidBody () {
		if (rigidBody == null) {
			rigidBody = GetComponent<Rigidbody>();
			if (rigidBody == null) {
				rigidBody = gameObject.AddComponent<Rigidbody>();
				rigidBody.useGravity = false;
				rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			}
			// A zero threshold stops the engine from putting the body to sleep by itself.
			rigidBody.sleepThreshold = 0;
		}
		return rigidBody;
	}
	
	void OnCollisionEnter (Collision collision) {

		Debug.Log("onBump");

		GameObject obstacle = collision.collider.gameObject;
		string tag = obstacle.tag;
		if (tag == "Untagged" || tag == null) {
			if (obstacle.transform.parent != null) tag = obstacle.transform.parent.gameObject.tag;
		}
		if (onBump != null && tag != "Untagged") onBump(tag);

		Sleep(1);
	}
	
	IEnumerator restartRigidBody (float delay) {
		yield return new WaitForSeconds(delay);
		rigidBody.WakeUp();
	}
	
	public void WakeUp () {
		getRigidBody().WakeUp();
	}
	
	public void Sleep () { Sleep(0); }
	public void Sleep (float delay) {
		getRigidBody().Sleep();
		if (delay > 0) {
			StartCoroutine(restartRigidBody(delay));
		}
	}
}
