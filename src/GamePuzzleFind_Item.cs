/*
 * Runs a card that flips when tapped or when its owner asks it to. Each open or close first
 * squeezes the x scale to zero, then changes whether the back-side copy shows, then scales back to
 * one. When the second half ends, the card passes its instance id to the open or close callback.
 * Init must run first, because it creates the border and back-side children and stores the
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using System;

public class GamePuzzleFind_Item : TouchObject
{
	private GameObject objBackSide;
	private Action<int> onOpenAction;
	private Action<int> onCloseAction;
	private bool active;
	private bool isOpen;

	public float timeSwitch=0.1f;

	public void Init(GameObject objBorder,
	                 GameObject objBackSide,
	                 Action<int> onOpenAction,
	                 Action<int> onCloseAction)
	{
		this.onOpenAction=onOpenAction;
		this.onCloseAction=onCloseAction;
		// The border goes one unit along -z from the item and the back side half a unit, so the
		// two copies never share a depth.
		GameObject obj=Instantiate(objBorder,transform.position+Vector3.back,transform.rotation) as GameObject;
		obj.transform.parent=transform;
		this.objBackSide=Instantiate(objBackSide,transform.position+Vector3.back*0.5f,transform.rotation) as GameObject;
		this.objBackSide.transform.parent=transform;

		// Taps need a collider, so one is added only when the object has none.
		if(GetComponent<Collider>()==null)
		{
			gameObject.AddComponent<BoxCollider>();
		}
	}

	public void SetActive(bool active)
	{
		this.active=active;
	}

	public bool IsActive()
	{
		return active;
	}

	public bool IsOpen()
	{
		return isOpen;
	}

	protected override void onTapAction ()
	{
		OpenItem();
	}

	private void ScaleTo(Vector3 scale,string onCompleteStr)
	{
		iTween.ScaleTo(gameObject,iTween.Hash("scale",scale,
		                                      "time",timeSwitch,
		                                      "easetype","linear",
		                                      "oncomplete",onCompleteStr));
	}

	private IEnumerator openItem(float delay)
	{
		yield return new WaitForSeconds(delay);
		OpenItem();
	}

	private IEnumerator closeItem(float delay)
	{
		yield return new WaitForSeconds(delay);
		CloseItem();
	}

	public void OpenItem(float delay)
	{
		StartCoroutine(openItem(delay));
	}

	public void OpenItem()
	{
		// isOpen flips as the first half starts, so a repeated tap during the animation starts
		// nothing new.
		if(!isOpen)
		{
			ScaleTo(new Vector3(0,1,1),"onOpenPrepare");
			isOpen=true;
		}
	}

	private void onOpenPrepare()
	{
		// At the midpoint an active card hides its back side and shows its face, while an inactive
		// card keeps the back side showing.
		objBackSide.SetActive(!active);
		ScaleTo(Vector3.one,"onOpenComplete");
	}

	private void onOpenComplete()
	{
		if(onOpenAction!=null)
			onOpenAction(gameObject.GetInstanceID());
	}



	public void CloseItem(float delay)
	{
		StartCoroutine(closeItem(delay));
	}

	public void CloseItem()
	{
		if(isOpen)
		{
			ScaleTo(new Vector3(0,1,1),"onClosePrepare");
			isOpen=false;
		}
	}

	private void onClosePrepare()
	{
		// Closing always brings the back side back, whatever the active flag says.
		objBackSide.SetActive(true);
		ScaleTo(Vector3.one,"onCloseComplete");
	}

	private void onCloseComplete()
	{
		if(onCloseAction!=null)
			onCloseAction(gameObject.GetInstanceID());
	}
}
