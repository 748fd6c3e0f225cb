/*
 * Makes a landing item play out once: the first Activate plays its sound and sprite animation,
 * then after the animation's length destroys the object and runs the callback. Without an
 * AnimatedSprite nothing is destroyed or called back.
 */
using UnityEngine;
using System.Collections;

public class GameSwampJump_Item : ObjBase {

	bool activated;
	protected System.Action onCompleteAction;

	public bool IsActivated () {
		return activated;
	}

	public void Activate (System.Action onCompleteAction) {
		if (!activated) {
			activated = true;
			this.onCompleteAction = onCompleteAction;

			AudioSource asound = GetComponent<AudioSource>();
			if (asound != null) asound.Play();
			
			AnimatedSprite anim = GetComponent<AnimatedSprite>();
			if (anim != null) {
				anim.Play();
				float delay = (anim.lastCader - anim.firstCader)*anim.caderDelay + anim.lastCaderDelay;
				StartCoroutine(onComplete(delay));
			}
		}
	}

	IEnumerator onComplete (float delay) {
		yield return new WaitForSeconds(delay);
		DestroyImmediate(gameObject);
		if (onCompleteAction != null) onCompleteAction();
	}


}
