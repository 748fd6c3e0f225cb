/*
 * Plays a hint animation over one puzzle piece. Play moves the piece under the helper, sets its
 * local z to -0.5, puts the finger picture over it and starts the animation. The first touch stops
 * the animation and returns the piece to its old parent and world position. The next Update_This
 * then calls the kill callback and deletes the helper.
 */
using System;
using UnityEngine;

public class GamePuzzle_Helper : TouchObject
{
	private GameObject puzzleSegment;
	private Transform puzzleParent;
	private Vector3 puzzleSegmentPlace;

	private Action onKillAction;

	private bool toKill;

	public void Play(GameObject puzzleSegment,Action onKillAction)
	{
		this.onKillAction=onKillAction;
		this.puzzleSegment=puzzleSegment;

		puzzleParent=puzzleSegment.transform.parent;

		puzzleSegmentPlace=puzzleSegment.transform.position;
		puzzleSegment.transform.parent=transform;
		Vector3 pos=puzzleSegment.transform.localPosition;
		pos.z=-0.5f;
		puzzleSegment.transform.localPosition=pos;

		GameObject finger=this.findWithNameDeep("finger-pic");
		finger.transform.position=puzzleSegment.transform.position+Vector3.back*0.5f;

		GetComponent<Animation>().Play();
	}

	protected override void onTouchAction ()
	{
		if(!toKill)
		{
			GetComponent<Animation>().Stop();

			puzzleSegment.transform.parent=puzzleParent;
			puzzleSegment.transform.position=puzzleSegmentPlace;
			// The callback and deletion wait for Update_This, so they never run inside the touch
			// handler.
			toKill=true;
		}
	}

	protected override void Update_This ()
	{
		if(toKill)
		{
			toKill=false;
			if(onKillAction!=null)
				onKillAction();
			Delete();
		}
	}
}
