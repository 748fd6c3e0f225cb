/*
 * Drives one obstacle. It starts invisible at zero scale, fades in, grows to full size and moves
 * to a lower target with an easeInExpo curve over goTime. When its local y reaches the racer's y,
 * it moves just in front of the racer in z and restarts the remaining motion as linear tweens
 * while fading out. It then reports its instance id once, and onComplete deletes it when the scale
 * tween ends.
 */
using UnityEngine;
using System;

public class GameRace_Item : ObjBase
{
	private Action<int> onCompleteAction;
	private GameObject racer;

	private bool yCheckDone=false;
	private Vector3 posTo;
	private float goTime=5;
	private float startTime=-1;

	private string easeType="easeInExpo";

	public void Init(float speed,GameObject racer,Action<int> onCompleteAction)
	{
		this.onCompleteAction=onCompleteAction;
		this.racer=racer;
		// goTime is the world y for half a screen below, divided by speed, as a positive value;
		// for example, -300 / 50 gives 6 seconds.
		goTime=Mathf.Abs(TouchObject.screenToWorldY(-Screen.height/2f)/speed);
	}

	private void Start()
	{
		SetAlpha(0);
		transform.localScale=Vector3.zero;
		float alphaTime=goTime/2;
		iTween.FadeTo(gameObject,1,alphaTime);

		Vector3 pos=transform.localPosition;
		// Multiplying x by 10 spreads obstacles sideways as they descend.
		posTo=new Vector3(pos.x*10,TouchObject.screenToWorldY(-Screen.height/2f),pos.z);
		iTween.MoveTo(gameObject,iTween.Hash("position",posTo,
		                                    "islocal",true,
		                                    "easetype",easeType,
		                                    "time",goTime));
		iTween.ScaleTo(gameObject,iTween.Hash("scale",Vector3.one,
		                                      "islocal",true,
		                                      "easetype",easeType,
		                                      "time",goTime,
		                                      "oncomplete","onComplete"));

		startTime=Time.time;

	}

	private void onComplete()
	{
		yCheckDone=true;
		this.Delete();
	}

	private void Update()
	{
		if(!yCheckDone && racer!=null)
		{
			// Compares the obstacle's local y with the racer's world y.
			if(transform.localPosition.y<=racer.transform.position.y)
			{
				// Five units below the racer's local z.
				posTo.z=racer.transform.localPosition.z-5;
				float timeLeft=goTime-(Time.time-startTime);
				// With no time left, the tweens are not restarted, but the id is still reported.
				if(timeLeft>0)
				{
					Vector3 pos=transform.localPosition;
					pos.z=posTo.z;
					transform.localPosition=pos;
					iTween.MoveTo(gameObject,iTween.Hash("position",posTo,
					                                     "islocal",true,
					                                     "easetype","linear",
					                                     "time",timeLeft));
					iTween.ScaleTo(gameObject,iTween.Hash("scale",Vector3.one,
					                                      "islocal",true,
					                                      "easetype","linear",
					                                      "time",timeLeft,
					                                      "oncomplete","onComplete"));
					iTween.FadeTo(gameObject,iTween.Hash("alpha",0,
					                                     "easetype","linear",
					                                     "time",timeLeft));
				}

				if(onCompleteAction!=null)
					onCompleteAction(gameObject.GetInstanceID());

				// Setting the flag stops any second report and further checks in later frames.
				yCheckDone=true;
			}
		}
	}
}
