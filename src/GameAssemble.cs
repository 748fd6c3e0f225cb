/*
 * Runs a drag-and-drop assembly level in which each item under ITEMS pairs with the target at the
 * same sorted index under ASSEMBLED. Touching an item clones it for dragging, hides the original
 * and turns off every collider. Dropping the clone within precision of its target reveals the
 * target and counts a placement; otherwise a mistake is counted and the clone returns. Stars
 * follow the mistake count instead of time: reaching failCountMax fails the level and placing
 * every item wins it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameAssemble : Game {

    public string targetsContainerName = "ASSEMBLED";
    public string itemsContainerName = "ITEMS";
    public int failCountMax = 5;
	public float precision = 50f;
	public string progressBarName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";
	public AudioClip[] onOkAudios;
	public AudioClip[] onNoAudios;
	public string onOkMessage;
	public string onNoMessage;

	private GameObject[] targets;
	private TouchObject[] items;
	private int currCount;
	private int currDragIndex = -1;
	private int failCount;
	private Randomizer randomOkAudio;
	private Randomizer randomNoAudio;
	private ProgressBar progress;
	private ProgressBar progressFail;
	private ObjectDrag currDragObject;

	/// <summary>
	/// Runs from Game.Awake after the interface exists. The progress bar is optional but the fail
	/// bar is not. Items are shuffled and left untouchable until StartGame enables them.
	/// </summary>
	protected override void Init(){
		initTargets ();
		initItems ();
		GameObject obj = findWithNameDeep (progressBarName);
		if (obj != null) {
			progress = obj.GetComponent<ProgressBar>();
			progress.Init (targets.Length, 0f);
		}
		progressFail = findWithNameDeep (progressFailName).GetComponent<ProgressBar>();
		progressFail.Init (failCountMax, failCountMax);
		randomOkAudio = new Randomizer (onOkAudios.Length);
		randomNoAudio = new Randomizer (onNoAudios.Length);
		interFace.InitStars (failCountMax, 2f, 1f);
		interFace.SetProgressCircle (failCountMax, failCountMax);
		remixItems ();
		setItems (false);
	}

	protected override int currStars(){
		return currStars (failCount);
	}

	/// <summary>
	/// With failCountMax 5, 0 mistakes give 3 stars, 1 gives 2, 2 to 4 give 1 and 5 give 0.
	/// </summary>
	protected int currStars(int failCount){
		if (failCount == 0) return 3;
		if (failCount == 1) return 2;
		if (failCount < failCountMax) return 1;
		return 0;
	}

	/// <summary>
	/// Each target's first child stays hidden until its item is placed.
	/// </summary>
	private void initTargets(){
		targets = PUBLIC.SortByIndex (GetChilds (gameObject, targetsContainerName));
		foreach (GameObject target in targets)
			SetActiveChilds (target, false);
	}

	private void SetActiveChilds(GameObject objParent, bool isActive){
		SetActiveChilds (objParent, isActive, 0);
	}

	/// <summary>
	/// Only the first child is toggled. With dt above zero, it fades over dt seconds from the
	/// opposite alpha to the new one.
	/// </summary>
	private void SetActiveChilds(GameObject objParent, bool isActive, float dt){
		GameObject obj = objParent.transform.GetChild (0).gameObject;
		obj.SetActive (isActive);
		if (dt > 0) {
			float alpha = 1;
			if (! isActive) {
				alpha = 0;
				ObjBase.SetAlpha (obj, 1);
			}
			else {
				ObjBase.SetAlpha (obj, 0);
			}
			iTween.FadeTo (obj, alpha, dt);
		}
	}

	/// <summary>
	/// The touchable item is the first child of each parent and gets a TouchObject and a
	/// BoxCollider if it lacks them; touches report its instance id.
	/// </summary>
	private void initItems(){
		GameObject[] itemsParents = PUBLIC.SortByIndex (GetChilds (gameObject, itemsContainerName));
		items = new TouchObject[itemsParents.Length];
		for (int i = 0; i < items.Length; i ++){
			GameObject itemObj = itemsParents[i].transform.GetChild(0).gameObject;
			items[i] = itemObj.GetComponent<TouchObject>();
			if (items[i] == null)
				items[i] = itemObj.AddComponent<TouchObject>();
			if (items[i].GetComponent<Collider>() == null)
				items[i].gameObject.AddComponent<BoxCollider>();
			items[i].onTouchActionExternId = onTouchItem;
		}
    }

    protected override void StartGame(){
        base.StartGame();
		setItems (true);
	}

	private void remixItems(int n1, int n2){
		Vector3 tempPos = items [n1].transform.position;
		Transform tempParent = items [n1].transform.parent;
		items [n1].transform.position = items [n2].transform.position;
		items [n1].transform.parent = items [n2].transform.parent;
		items [n2].transform.position = tempPos;
		items [n2].transform.parent = tempParent;
	}

	/// <summary>
	/// Each item in the first half swaps position and parent with one picked by Randomizer from the
	/// second half. The items array keeps its order, so an item still pairs with the target at its
	/// own index wherever it now sits.
	/// </summary>
	private void remixItems(){
        int mid = items.Length / 2;
        Randomizer rand = new Randomizer(mid);
        for (int i = 0; i < mid; i ++){
            int i2 = mid + rand.GetRandom();
			remixItems (i, i2);
        }
	}

	/// <summary>
	/// The item whose instance id equals enabledID is always enabled; setItems(bool) passes 0 as
	/// that id.
	/// </summary>
	private void setItems(bool enabled, int enabledID){
		for (int i = 0; i < items.Length; i ++){
			if (items[i].gameObject.GetInstanceID() != enabledID)
				items[i].GetComponent<Collider>().enabled = enabled;
			else {
                items[i].GetComponent<Collider>().enabled = true;
            }
        }
	}

	private void setItems(bool enabled){
		setItems (enabled, 0);
	}

	private int getItemIndex(int id){
		for (int i = 0; i < items.Length; i ++)
			if (items[i].gameObject.GetInstanceID() == id) return i;
		return -1;
	}

	/// <summary>
	/// A touch is ignored while a clone is being dragged.
	/// </summary>
	private void onTouchItem(int id){
		if (currDragObject == null){
			int index = getItemIndex(id);
            currDragIndex = index;
            GameObject dragObj = Instantiate(items[index].gameObject, items[index].transform.position, items[index].transform.rotation) as GameObject;
            currDragObject = dragObj.AddComponent<ObjectDrag>();
            currDragObject.onReleaseAction = onReleaseItem;
            currDragObject.onBackAction = onGoBackComplete;
			ObjectScalePosition scalePosition = currDragObject.gameObject.GetComponent<ObjectScalePosition>();
			if (scalePosition == null)
				scalePosition = currDragObject.gameObject.AddComponent<ObjectScalePosition>();
			scalePosition.startFromCurrentPos = false;
			scalePosition.scaleTo = Vector3.one;
			scalePosition.posTo = targets[index].transform.position;
			scalePosition.ResetFrom();
            setItems(false, 0);
            items[index].gameObject.SetActive(false);
        }
	}

	private void onReleaseItem(int id){
		Debug.Log ("release: currDragIndex=" + currDragIndex);
		if (currDragIndex >= 0) {
			// The cast to Vector2 drops z, so only the x and y distance is compared with
			// precision.
			Vector2 offset = (Vector2)(currDragObject.transform.position - targets[currDragIndex].transform.position);
			Debug.Log (offset);
			if (offset.magnitude <= precision) {
                onReleaseCorrect (currDragIndex);
			} else {
                onReleaseWrong ();
			}
		}
	}

	/// <summary>
	/// Called by ObjectDrag once a clone has returned; it shows the original item again, re-enables
	/// touch and deletes the clone.
	/// </summary>
	private void onGoBackComplete(int id){
        Debug.Log("go back complete: currDragIndex=" + currDragIndex);
        if (currDragIndex >= 0) {
            items[currDragIndex].gameObject.SetActive(true);
			ObjBase.SetAlpha (items[currDragIndex].gameObject, 1f);
			setItems (true);
		}
        currDragIndex = -1;
		Delete (currDragObject.gameObject);
	}

	private TouchObject[] removeItem(TouchObject[] items, int index){
		if (items != null && items.Length > 1) {
			if (index < 0 || index >= items.Length)
				return items;
			TouchObject[] newItems = new TouchObject[items.Length - 1];
			for (int i = 0, n = 0; i < items.Length; i++) {
				if (i != index) {
					newItems [n] = items [i];
					n ++;
				}
			}
			return newItems;
		}
		return null;
	}

	/// <summary>
	/// The clone is only made transparent here. The win waits for the length of the chosen ok clip,
	/// or 1 second without one.
	/// </summary>
	private void onReleaseCorrect(int index){
		Debug.Log ("CORRECT");
		SetAlpha (currDragObject.gameObject, 0f);
		currDragIndex = -1;
		SetActiveChilds (targets [index], true, 0.5f);
		SetAlpha (items [index].gameObject, 0f);
		float delay = 1f;
		if (onOkAudios != null && onOkAudios.Length > 0){
			AudioClip clip = onOkAudios [randomOkAudio.GetRandom()];
            delay = clip.length;
			playAudio (clip);
		}
		currCount ++;
		if (progress != null)
			progress.SetCount (currCount);
		if (currCount >= items.Length){
			StartCoroutine (GameWin(delay));
		}
		else {
			setItems (true);
		}
		SendMessage (onOkMessage);
	}

	/// <summary>
	/// Mistakes count only while started. It is cleared on the last mistake so later drops cannot
	/// fail the level again.
	/// </summary>
	private void onReleaseWrong(){
		if (started) {
            float delay = -1f;
			if (onNoAudios != null && onNoAudios.Length > 0){
				AudioClip clip = onNoAudios [randomNoAudio.GetRandom()];
                delay = clip.length;
				playAudio (clip);
			}
			failCount ++;
				progressFail.SetCount (Mathf.Max (0, failCountMax - failCount));
			interFace.SetProgressCircle (failCountMax - failCount);
			interFace.SetStars (currStars ());
			if (failCount >= failCountMax){
				started = false;
				StartCoroutine (GameFail (delay));
			}
			else {
				setItems (true);
			}
			SendMessage (onNoMessage);
		}
	}

	/// <summary>
	/// The result reads as the localized "mistakes" text with the mistake count, or the "no" word
	/// for none.
	/// </summary>
	private IEnumerator GameWin(float delay){
		yield return new WaitForSeconds (delay);
        GameWin(currStars(), "mistakes", failCount);
    }

	private IEnumerator GameFail(float delay){
		yield return new WaitForSeconds (delay);
		GameFail ();
	}
}
