/*
 * Runs a drag-to-match game in which a character asks for one item per round. The player drags
 * that item onto a highlighted contour to reveal the matching hair. hairs, contours and items are
 * parallel arrays sorted by index, so index i ties an item to its hair and contour even after
 * remixItems swaps where items sit. A touch clones the item into an ObjectDrag and turns off all
 * item colliders. A release near the dragged item's contour goes to onReleaseCorrect or
 * onReleaseWrong, which use delayed coroutines to re-enable input, advance the round or end the
 * game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameHairsSelect : Game
{
	public string     hairsContainerName = "HAIRS";
	public string     contoursContainerName = "CONTOURS";
	public string     itemsContainerName = "ITEMS";
	public AnimationClip itemsUnhideClip;
	public AnimationClip itemsHideClip;
	public int        maxRounds = 10;
	public int        failCountMax = 5;
	private int       currRound = 1;
	public string     progressBarName = "PROGRESS";
	public string     progressFailName = "PROGRESS-FAIL";
	private ProgressBar progress;
    private ProgressBar progressFail;
	/// <summary>
	/// Largest 2D distance between the dropped clone and the contour that still scores. With 50, an
	/// offset of (30, 40) is exactly 50 and still counts.
	/// </summary>
	public float      precision = 50;
	private int       currIndex = -1;
	/// <summary>
	/// Index of the item being dragged, or -1. Scoring clears it, so a later onGoBackComplete does
	/// not reactivate the original.
	/// </summary>
	private int       currDragIndex = -1;
	private int       failCount = 0;
	public AudioClip[] requestAudios;
	public AudioClip[] onOkAudios;
	public AudioClip[] onNoAudios;
	public string     animatorName;
	public AnimationClip idleClip;
	public AnimationClip requestClip;
	public AnimationClip okClip;
	public AnimationClip noClip;
	private GameObject[] hairs;
	private GameObject[] contours;
	private TouchObject[] items;
	private Animation animPers;
	private Animation animItems;
	private Randomizer randomItems;
	private Randomizer randomRequestAudio;
	private Randomizer randomOkAudio;
	private Randomizer randomNoAudio;
	private ObjectDrag currDragObject;
	
	
	protected override void Init ()
	{
		animPers = findWithNameDeep(animatorName).GetComponent<Animation>();
		ObjBase.PlayAnimation (animPers, idleClip);

		hairs = PUBLIC.SortByIndex (ObjBase.GetChilds (gameObject, hairsContainerName));
		contours = PUBLIC.SortByIndex (ObjBase.GetChilds (gameObject, contoursContainerName));
		initItems ();
        progress = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
        progress.Init(maxRounds, currRound);
        progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
		progressFail.Init (failCountMax, failCountMax);

		// Built after initItems because it needs items.Length. StartRound keeps the last item for
		// the final round and draws the others from this Randomizer, which is built one smaller.
		randomItems = new Randomizer (items.Length - 1);
		randomRequestAudio = new Randomizer (requestAudios.Length);
		randomOkAudio = new Randomizer (onOkAudios.Length);
		randomNoAudio = new Randomizer (onNoAudios.Length);

		interFace.InitStars (failCountMax, 2f, 1f);
		interFace.SetProgressCircle (failCountMax, failCountMax);

		// currIndex is still -1 here, so every hair and contour is simply hidden and none fades.
		ClearRound ();
	}

	protected override int currStars()
	{
		return currStars (failCount);
	}

	protected int currStars(int failCount)
	{
		if (failCount == 0)
			return 3;
		if (failCount == 1)
			return 2;
		if (failCount < failCountMax)
			return 1;
		
		
		return 0;
	}
	
	private void initItems()
	{
		var itemHolders = PUBLIC.SortByIndex (ObjBase.GetChilds (gameObject, itemsContainerName));
		this.items = new TouchObject[itemHolders.Length];
		for (int i = 0; i < this.items.Length; ++i)
		{
			// Each holder's first child is the draggable item. It gets a TouchObject and a
			// BoxCollider if missing, and reports touches to onTouchItem by instance ID.
			var item = itemHolders[i].transform.GetChild(0).gameObject;
			this.items[i] = item.GetComponent<TouchObject>();
			if (this.items[i] == null)
				this.items[i] = item.AddComponent<TouchObject>();
			
			if (this.items[i].GetComponent<Collider>() == null)
				this.items[i].gameObject.AddComponent<BoxCollider>();
			
			this.items[i].onTouchActionExternId = onTouchItem;
		}

		var animObject = findWithNameDeep (itemsContainerName);
		animItems = animObject.GetComponent<Animation> ();
		if (animItems == null)
			animItems = animObject.AddComponent<Animation> ();
		// The items container stays inactive until the round coroutine turns it on and plays the
		// unhide clip.
		animObject.SetActive (false);
	}

	protected override void StartGame ()
	{
		base.StartGame ();
		
		StartRound ();
	}

	private void ClearRound()
	{
		for (int i = 0; i < items.Length; ++i)
		{
			// The hair just revealed fades out, and the other hairs are hidden at once. Item alpha
			// is reset because onReleaseCorrect made the solved item transparent.
			if (i == currIndex)
			{
				iTween.FadeTo(hairs[i], 0, 0.5f);
			}
			else
			{
				hairs[i].SetActive(false);
			}
			contours[i].SetActive(false);
			
			ObjBase.SetAlpha (items[i].gameObject, 1);
		}
	}

	/// <summary>
	/// Clears the board and shows the current request again with no delay.
	/// </summary>
	IEnumerator RestartRound(float delay)
	{
		yield return new WaitForSeconds (delay);
		ClearRound ();
		
		StartCoroutine (StartRound (0, currIndex));
	}

	IEnumerator StartNextRound(float delay)
	{
		yield return new WaitForSeconds (delay);

		// Incremented before the check. With maxRounds 10, solving the ninth round makes currRound
		// 10 and calls GameWin, so nine rounds are played.
		currRound++;
		progress.SetCount (currRound);

		if (currRound >= maxRounds)
		{
			ObjBase.PlayAnimation (animPers, idleClip);
			GameWin(currStars(), "mistakes", failCount);
		}
		else
		{
			ClearRound ();
			StartRound ();
		}
	}
	
	private void StartRound()
	{
		// Delay before the items appear: the chosen request clip's length, or 1 second if there is
		// no request audio.
		float animDelay = 1;
		if (requestAudios != null && requestAudios.Length > 0)
		{
			var requestAudio = requestAudios[randomRequestAudio.GetRandom()];
			animDelay = requestAudio.length;
			playAudio(requestAudio);
		}

		ObjBase.PlayAnimation (animPers, requestClip, animDelay);

		// currIndex takes the last index right away and keeps it until the coroutine sets the real
		// one. Only round maxRounds - 1 keeps the last item; with 10 rounds that is round 9.
		int index = currIndex = items.Length - 1;
		if (currRound < maxRounds - 1)
		{
			index = randomItems.GetRandom ();
		}

		StartCoroutine (StartRound (animDelay, index));
	}

	IEnumerator StartRound(float delay, int newIndex)
	{
		yield return new WaitForSeconds (delay);
		currIndex = newIndex;
		Debug.Log ("currIndex=" + currIndex);
		// Every item is reactivated here, including one left hidden after a wrong drop. Only the
		// requested contour is shown, fading from 0 to 1 over 0.5 s.
		for (int i = 0; i < items.Length; ++i)
		{
			items[i].gameObject.SetActive(true);
			
			if (i != currIndex)
			{
				contours[i].SetActive(false);
			}
			else
			{
				contours[i].SetActive(true);
				ObjBase.SetAlpha (contours[i], 0);
				iTween.FadeTo(contours[i], 1, 0.5f);
			}
		}
		
		animItems.gameObject.SetActive (true);
		ObjBase.PlayAnimation (animPers, idleClip);

		remixItems ();
		setItems (true);
		ObjBase.PlayAnimation (animItems, itemsUnhideClip);
	}

	/// <summary>
	/// Swaps the position and parent of two items. Array indices stay the same, so matching by
	/// index still works.
	/// </summary>
	private void remixItems(int n1, int n2)
	{
		var tempPos = items[n1].transform.position;
		var tempParent = items[n1].transform.parent;

		items[n1].transform.position = items[n2].transform.position;
		items[n1].transform.parent = items[n2].transform.parent;
		items[n2].transform.position = tempPos;
		items[n2].transform.parent = tempParent;
	}

	private void remixItems()
	{
		// Each item in the first half swaps with one in the second half. With 6 items, count is 3,
		// and items 0..2 pair with 3 plus a draw from Randomizer(3).
		var count = items.Length / 2;
		var rnd = new Randomizer (count);
		for (int i = 0; i < count; ++i)
		{
			int j = count + rnd.GetRandom();
			remixItems(i, j);
		}
	}

	/// <summary>
	/// Sets every item collider to the given state, except the one whose instance ID equals
	/// enabledID, which stays enabled.
	/// </summary>
	private void setItems(bool enabled, int enabledID)
	{
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i].gameObject.GetInstanceID() != enabledID)
			{
				items[i].GetComponent<Collider>().enabled = enabled;
			}
			else
			{
				items[i].GetComponent<Collider>().enabled = true;
			}
		}
	}

	private void setItems(bool enabled)
	{
		setItems (enabled, 0);
	}

	private int getItemIndex(int id)
	{
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i].gameObject.GetInstanceID() == id)
				return i;
		}
		
		return -1;
	}
	
	private void onTouchItem(int id)
	{
		// Touches are ignored while currDragObject still holds a clone.
		if (currDragObject == null)
		{
			var index = getItemIndex (id);
			currDragIndex = index;
			
			// The touched original stays in place but hidden, and a clone is dragged instead. The
			// clone's ObjectScalePosition targets the matching hair's position at scale 1.
			var go = Instantiate(items[index].gameObject, items[index].transform.position, items[index].transform.rotation) as GameObject;
			currDragObject = go.AddComponent<ObjectDrag>();
			currDragObject.onReleaseAction = onReleaseItem;
			currDragObject.onBackAction = onGoBackComplete;
			
			var osp = currDragObject.gameObject.GetComponent<ObjectScalePosition>();
			if (osp == null)
				osp = currDragObject.gameObject.AddComponent<ObjectScalePosition>();
			
			osp.startFromCurrentPos = false;
			osp.scaleTo = Vector3.one;
			osp.posTo = hairs[index].transform.position;
			osp.ResetFrom();
			
			// All colliders go off so no second item can be picked up mid-drag.
			setItems(false, 0);
			items[index].gameObject.SetActive(false);
		}
	}
	
	private void onReleaseItem(int id)
	{
		Debug.Log ("release: currDragIndex=" + currDragIndex);
		if (currDragIndex >= 0)
		{
			var pos = currDragObject.transform.position;
			var posTo = contours[currDragIndex].transform.position;
	
			// Converting to Vector2 drops z, so only distance in the x-y plane counts.
			Vector2 d = pos - posTo;
	
			// Only the dragged item's own contour is tested, and the drop is correct only if that
			// item is the requested one. Drops beyond precision are not scored here.
			if (d.magnitude <= precision)
			{
				if (currDragIndex == currIndex)
				{
					onReleaseCorrect(currIndex);
				}
				else
				{
					onReleaseWrong();
				}
			}
		}
	}
	
	private void onGoBackComplete(int id)
	{
		Debug.Log ("go back complete: id=" + id);
		if (currDragIndex >= 0)
		{
			// If the drag was not scored, the hidden original and all input come back.
			items[currDragIndex].gameObject.SetActive(true);
			setItems(true);
		}
		currDragIndex = -1;
		ObjBase.Delete (currDragObject.gameObject);
	}

	private void onReleaseCorrect(int index)
	{
		Debug.Log ("CORRECT");
		// Hides the clone, shows the hair fully and fades the contour. The original is made
		// transparent until ClearRound resets it.
		ObjBase.SetAlpha (currDragObject.gameObject, 0);
		currDragIndex = -1;
		hairs[index].SetActive(true);
		ObjBase.SetAlpha(hairs[index], 1);
		iTween.FadeTo(contours[index], 0, 0.5f);
		ObjBase.SetAlpha(items[index].gameObject, 0);

		// The next round waits for the ok clip's length, or 1 second if there is no ok audio.
		float animDelay = 1f;
		if (onOkAudios != null && onOkAudios.Length > 0)
		{
			var okAudio = onOkAudios[randomOkAudio.GetRandom()];
			animDelay = okAudio.length;
			playAudio(okAudio);
		}

		setItems (false);
		ObjBase.PlayAnimation (animItems, itemsHideClip);
		ObjBase.PlayAnimation (animPers, okClip, animDelay);
		StartCoroutine (StartNextRound (animDelay));
	}

	private void onReleaseWrong()
	{
		ObjBase.SetAlpha (currDragObject.gameObject, 0);
		currDragIndex = -1;

		// Stays -1 when there is no 'no' audio, and is passed unchanged to the animation and the
		// wait.
		float duration = -1;
		if (onNoAudios != null && onNoAudios.Length > 0)
		{
			var noAudio = onNoAudios[randomNoAudio.GetRandom()];
			duration = noAudio.length;
			playAudio(noAudio);
		}
		ObjBase.PlayAnimation (animPers, noClip, duration);

		failCount++;
		// The fail bar shows the mistakes left, never below 0.
		progressFail.SetCount (Mathf.Max(0, failCountMax - failCount));
		interFace.SetProgressCircle (failCountMax - failCount);
		interFace.SetStars (currStars ());

		setItems (false);

		// Below the limit, input returns after the clip; at the limit, the game fails after it.
		if (failCount < failCountMax)
		{
			StartCoroutine(startIdle(duration));
		}
		else
		{
			StartCoroutine(GameFail(duration));
		}
	}

	IEnumerator startIdle(float delay)
	{
		yield return new WaitForSeconds (delay);
		ObjBase.PlayAnimation (animPers, idleClip);
		setItems (true);
	}

	/// <summary>
	/// Delayed wrapper around the base GameFail.
	/// </summary>
	IEnumerator GameFail(float delay)
	{
		yield return new WaitForSeconds (delay);
		GameFail ();
	}

}
