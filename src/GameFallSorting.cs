/*
 * Runs a falling-item sorting loop. Each round, one item starts at a set height above a column
 * other than its own, and Update_This lowers it linearly to its base height. While it falls, the
 * left and right controls change which column's x it uses. When it lands, onBottom counts it as
 * correct only if the column matches the item's own index, updates the progress bar, fail circle
 * and reader, then ends the game or schedules the next round. Every column x and landing height
 * comes from itemsBasePoses, which StartGame fills, so StartGame must run before any round.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameFallSorting : Game
{
	//---------------------------------------
	public string  itemsContainer;
	/// <summary>
	/// Offset added to the converted half-screen height in getTopPos to give the start height.
	/// </summary>
	public float   topDY = 100;
	/// <summary>
	/// Fall time range: the first item falls for timeMax seconds, and later items fall for less,
	/// moving linearly toward timeMin (see getFallDuration).
	/// </summary>
	public float   timeMin = 3;
	public float   timeMax = 5;
	public int     countMax = 30;
	public int     failCountMax = 5;
	public AudioClip  onCorrectAudio;
	public AudioClip  onWrongAudio;
	public string  onCorrectMessage;
	public string  onWringMessage;
	public float nextRoundDelay = 1;
	public string onReaderMoveMessage;
	public string onReadMessage;
	public string onNextRoundMessage;
	private int   currItemIndex = -1;
	private int   prevItemIndex = -1;
	private int   currColumn = -1;
	private float fallDuration = -1;
	private ProgressBar  progressBar;
	private Vector2 topPos = Vector2.zero;
	private GameObject[]    items;
	private Vector3[]    itemsBasePoses;
	private int    itemsCount = 0;
	private int    failCount = 0;
	private float startItemTime = -1;
	private Randomizer rndItemIndex;
	private GameObject book;
	public string bookName = "BOOK";
	private GameObject bookReader;
	public string readerName = "READER";
	public float   readerMoveTime = 0.5f;

	//----------------------------------------
	#region Init

	protected override int currStars()
	{
		// Stars by mistakes: 0 gives 3 and 1 gives 2. From 2 up to failCountMax - 1 gives 1, and
		// anything higher gives 0. With failCountMax = 5, three mistakes give 1 star.
		if (failCount == 0)
			return 3;
		if (failCount == 1)
			return 2;
		if (failCount < failCountMax)
			return 1;

		return 0;
	}

	protected override void Init()
	{
		items = ObjBase.GetChilds (gameObject, itemsContainer);
		itemsBasePoses = new Vector3[items.Length];

		rndItemIndex = new Randomizer (items.Length);

		topPos = getTopPos ();

		book = findWithNameDeep (bookName);
		book.SetActive (false);

		bookReader = findWithNameDeep (readerName);
		
		// управление	
		Menu.attachTapAction(gameObject, "button-left", onLeft);
		Menu.attachTapAction(gameObject, "button-right", onRight);

		// дополнительные данные
		progressBar = findWithNameDeep ("PROGRESS").GetComponent<ProgressBar> ();
		// The bar has countMax slots, and onBottom marks one per landed item.
		progressBar.Init (countMax, 0);

		interFace.SetProgressCircle (failCountMax, failCountMax);
		interFace.InitStars (failCountMax, 2f, 1f);
	}
	#endregion

	//----------------------------------------
	#region Go

	private Vector2 getTopPos()
	{
		// Only y matters here; x is 0 because the height is scaled onto Vector3.up.
		return (TouchObject.screenToWorldY (Screen.height / 2f) + topDY) * Vector3.up;

	}

	private float getFallDuration()
	{
		// Shrinks linearly with items already scored. With defaults 5, 3 and 30, itemsCount 0
		// gives 5 s and itemsCount 15 gives 5 - 2*15/30 = 4 s.
		return timeMax - (timeMax - timeMin) * itemsCount / countMax;
	}

	protected override void StartGame()
	{
		base.StartGame ();

		for (int i = 0; i < items.Length; ++i)
		{
			// Base positions must be captured before items are lifted, since every later column x
			// and landing height is read from itemsBasePoses.
			var objectPos = itemsBasePoses[i] = items[i].transform.position;
			
			items[i].transform.position = new Vector3 (objectPos.x, topPos.y, objectPos.z);
		}

		nextRound ();
	}

	private int getRandomColumn(int indexExclude)
	{
		// Integer Random.Range excludes the upper bound, so n is 0..Length-2. Values at or above
		// indexExclude shift up by one, which skips that column. With 4 items and indexExclude 2,
		// n = 0, 1, 2 map to 0, 1, 3, so the item never starts in its own column.
		int n = UnityEngine.Random.Range (0, items.Length - 1);
		
		if (n < indexExclude)
			return n;

		return n + 1;
	}

	private void placeToTop(int index)
	{
		var objectPos = itemsBasePoses[index];
		items[index].transform.position = new Vector3 (objectPos.x, topPos.y, objectPos.z);
	}

	IEnumerator nextRound(float delay)
	{
		yield return new WaitForSeconds (delay);
		nextRound ();
	}


	private void nextRound()
	{
		// 1
		topPos = getTopPos ();

		// 2
		if (currItemIndex >= 0)
		{
			// Sends the previous item back to the top of its own column before the next one falls.
			placeToTop (currItemIndex);
		}
		
		// 3
		currItemIndex = rndItemIndex.GetRandom ();
		if (currItemIndex == prevItemIndex)
			currItemIndex = rndItemIndex.GetRandom ();
			
		currColumn = getRandomColumn (currItemIndex);

		fallDuration = getFallDuration ();
		var pos = itemsBasePoses [currColumn];
		pos.y = topPos.y;
		items [currItemIndex].SetActive (true);
		items [currItemIndex].transform.position = pos;
		// Setting a start time lets Update_This begin moving the item; onBottom sets it back to
		// -1.
		startItemTime = Time.time;

		SendMessage (onNextRoundMessage);

		prevItemIndex = currItemIndex;
	}

	private void moveReaderTo(float x, float dt)
	{
		SendMessage (onReaderMoveMessage);
		var pos = bookReader.transform.position;
		pos.x = x;
		iTween.MoveTo(bookReader, iTween.Hash ("position", pos,
		                                       "time", dt,
		                                       "easetype", "linear",
	                                           "oncompletetarget", gameObject,
		                                       "oncomplete", "onMoveReaderComplete"));
	}

	private void onMoveReaderComplete()
	{
		SendMessage (onReadMessage);
	}

	private void onBottom()
	{
		Debug.Log("onBottom");

		// 1
		placeToTop (currItemIndex);
		// -1 keeps Update_This from moving or landing this item again during the nextRoundDelay
		// wait.
		startItemTime = -1;

		// Counted before scoring, so the cross below uses itemsCount - 1 as this item's zero-based
		// slot.
		itemsCount++;

		// 2
		if (currColumn == currItemIndex)
		{
			// A catch counts only when the item lands in the column at its own index.
			playAudio(onCorrectAudio);

			SendMessage(onCorrectMessage);

			// progress
			progressBar.SetCount(itemsCount);

			// reader book
			var bookPos = book.transform.position; 
			// The book jumps to the caught column's x, then the reader walks to it over
			// readerMoveTime.
			bookPos.x = itemsBasePoses[currColumn].x;
			book.transform.position = bookPos;
			book.SetActive(true);

			moveReaderTo(bookPos.x, readerMoveTime);
		}
		else
		{
			// Each miss also takes one step off the fail circle, which shows the mistakes left.
			failCount++;
			interFace.SetProgressCircle (failCountMax - failCount);
			playAudio(onWrongAudio);

			SendMessage(onWringMessage);

			// progress
			progressBar.SetCross(itemsCount - 1);
		}
		
		// Failure is checked before the win count, so reaching failCountMax on the last item still
		// ends in GameFail.
		if (failCount >= failCountMax)
		{
			GameFail();
		}
		else
		if (itemsCount >= countMax)
		{
			GameWin(currStars(), "mistakes", failCount);
		}
		else
		{
			StartCoroutine (nextRound(nextRoundDelay));
		}
	}

	protected override void Update_This()
	{
		if (!finished)
		{
			if (currItemIndex >= 0 && startItemTime >= 0)
			{
				var dt = Time.time - startItemTime;
				
				var fPos = itemsBasePoses[currItemIndex];
				// x is read from currColumn every frame, so left and right presses shift the
				// falling item at once.
				fPos.x = itemsBasePoses[currColumn].x;
				// Linear from topPos.y at dt = 0 down to the base height at dt = fallDuration; one
				// second into a 4 s fall, a quarter of the drop is covered.
				fPos.y += (topPos.y - fPos.y) * (1 - dt / fallDuration);
				items[currItemIndex].transform.position = fPos;
	
				// Lands on time-out or on reaching base height. onBottom clears startItemTime, so
				// this fires once per item.
				if (dt >= fallDuration || fPos.y <= itemsBasePoses[currItemIndex].y)
				{
					onBottom();
				}
			}
		}
	}

	private void onLeft()
	{
		// Column moves are clamped to 0..items.Length - 1, so a press at an edge does nothing.
		currColumn = Mathf.Max (0, currColumn - 1);
	}
	private void onRight()
	{
		currColumn = Mathf.Min (currColumn + 1, items.Length - 1);
	}

	protected override void onKeyboardLeft ()
	{
		onLeft();
	}

	protected override void onKeyboardRight ()
	{
		onRight();
	}

	#endregion

}
