/*
 * Runs a hidden-object game in which tapping an item sends a walker to it. On arrival, the walker
 * plays that item's take clip, fades the item and its progress dot, and takes both out of play.
 * items and dots are parallel arrays sorted by index. Taking an item sets its slots to null, and
 * the lookups and the count skip nulls. The game is won when no item is left after a take
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameHiddenObjects : Game
{
	public string itemsContainerName = "ITEMS";
	public string progressBarName = "PROGRESS";
	private GameObject[] items;
	private GameObject[] dots;

	public string walkerName = "WALKER";
	/// <summary>
	/// Per-axis speed; onTapItem blends the two by the direction of travel to get the walk time.
	/// </summary>
	public Vector2  walkerSpeed = new Vector2(150, 100);
	private Animation walker;

	public AnimationClip walkerIdleClip;
	public AnimationClip walkerGoClip;
	public AnimationClip walkerTakeDownClip;
	public AnimationClip walkerTakeUpClip;
	public AudioClip     walkerGoAudio;

	protected override void Init()
	{
		dots = PUBLIC.SortByIndex (ObjBase.GetChilds (gameObject, progressBarName));
		items = PUBLIC.SortByIndex (ObjBase.GetChilds(gameObject, itemsContainerName));
		foreach (var item in items)
		{
			if (item.GetComponent<Collider>() == null)
			{
				item.AddComponent<BoxCollider>();
			}

			var tapObject = item.GetComponent<TouchObject>();
			if (tapObject == null)
			{
				tapObject = item.AddComponent<TouchObject>();
			}

			// Taps report the item's instance ID, which getItemIndex maps back to its array slot.
			tapObject.onTapActionExternId = onTapItem;
		}

		var walkerObject = findWithNameDeep (walkerName);
		walker = walkerObject.GetComponent<Animation>();
		if (walker == null)
			walker = walkerObject.AddComponent<Animation>();
		ObjBase.PlayAnimation (walker, walkerIdleClip);
	}
	
	protected override void StartGame()
	{
		base.StartGame();
	}

	private GameObject getItem(int id)
	{
		foreach (var item in items)
		{
			if (item != null)
				if (item.GetInstanceID () == id)
					return item;
		}
		
		return null;
	}

	/// <summary>
	/// Returns -1 for unknown or already taken items, so taps on fading items are ignored.
	/// </summary>
	private int getItemIndex(int id)
	{
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i] != null)
				if (items[i].GetInstanceID() == id)
					return i;
		}
		
		return -1;
	}

	private int getItemsCount()
	{
		int count = 0;
		foreach (var item in items)
		{
			if (item != null)
				++count;
		}
		
		return count;
	}


	private void flipWalker(Vector3 posTo)
	{
		// Facing is read from the sign of localScale.z. flip is called when heading left with z
		// positive or heading right with z negative; the same x changes nothing.
		if (posTo.x < walker.transform.position.x)
			if (walker.transform.localScale.z > 0)
			{
				flip (walker.gameObject);
			}

		if (posTo.x > walker.transform.position.x)
			if (walker.transform.localScale.z < 0)
			{
				flip (walker.gameObject);
			}
	}
	
	private void onTapItem(int id)
	{
		var index = getItemIndex (id);
		if (index >= 0)
		{
			
			var posTo = items[index].transform.position;
			// z is copied from the walker so only x and y movement is timed.
			posTo.z = walker.transform.position.z;

			var deltaPos = posTo - walker.transform.position;

			var speed = (Vector3)walkerSpeed;

			// The speed components take the signs of the delta so both add to the projection. For
			// delta (300, -400) this gives 170 instead of 10.
			if (deltaPos.x < 0)
				speed.x *= -1;
			if (deltaPos.y < 0)
				speed.y *= -1;

			// Time is distance over speed along the path. Delta (300, 400) with speed (150, 100)
			// projects to 170, so 500 / 170 is about 2.94 s.
			var dt = deltaPos.magnitude / 
				Vector3.Project (speed, deltaPos).magnitude;

			flipWalker(posTo);
			ObjBase.PlayAnimation (walker, walkerGoClip);
			playAudio (walkerGoAudio);

			// When the walk ends, iTween calls takeItem on this object with the item index.
			iTween.MoveTo(walker.gameObject, iTween.Hash ("position", posTo,
			                                              "time", dt,
			                                              "easetype", "linear",
			                                              "oncompletetarget", gameObject,
			                                              "oncomplete", "takeItem",
			                                              "oncompleteparams", index));
		}
	}

	private void takeItem(int index)
	{
		var itemComponent = items[index].GetComponent<GameHiddenObjects_Item> ();

		var clip = itemComponent.takeAnimationClip;

		// Turns the walker toward the item's collider centre before the take clip plays.
		flipWalker (itemComponent.transform.position + itemComponent.GetComponent<BoxCollider>().center);

		ObjBase.PlayAnimation (walker, clip);
		playAudio (itemComponent.takeAudioClip);


		iTween.FadeTo (dots[index], 0, clip.length);
		iTween.FadeTo (items[index], 0, clip.length);

		// Nulling the slots drops the item from getItemIndex and getItemsCount while its fade
		// still runs on the object.
		dots[index] = null;
		items[index] = null;

		StartCoroutine (takeItemComplete (clip.length));
	}

	/// <summary>
	/// Waits out the take clip before idling and checking for the win.
	/// </summary>
	IEnumerator takeItemComplete (float delay)
	{
		yield return new WaitForSeconds(delay);
		ObjBase.PlayAnimation (walker, walkerIdleClip);
		checkFinish ();
	}

	private void checkFinish()
	{
		// Skipped once the game is finished.
		if (!finished)
		if (getItemsCount () == 0)
		{
			GameWin();
		}
	}

}
