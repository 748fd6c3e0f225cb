/*
 * Runs a lane-switching runner: a walker hops between the fixed lanes listed in ways while a chain
 * of four ground segments scrolls past it, carrying tagged items to collect and obstacles to
 * avoid. Init measures the lanes, places the walker, builds the segment chain and sets up the
 * progress display. StartGame then starts the segment tweens. When the last segment's tween
 * completes it calls updateSegs, which recycles the front segment and starts the next round, so
 * the scroll keeps looping. Update_This checks every frame for item pickups, obstacle hits and
 * missed items, and ends the run through gameOver once progress reaches its maximum or the fail
 * count runs out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameRunHarvest : Game {

	public string onObstacleMessage;
	public Vector3[] ways;
	public AudioClip[] onItemAudios;
	public AudioClip[] onObstacleAudios;
	public AudioClip onItemMissAudio;
	public AudioClip onForwardAudio;
	public AudioClip onBackAudio;
	public bool countMissedItems;

	ObjectAnimationPlayer walker;
	public string itemsTag = "ITEM";
	public float itemRadius = 50;
	/// <summary>
	/// Smallest 2D distance between consecutive lanes; collideObjs treats an object as being in the
	/// walker's lane when its vertical offset is less than half of this.
	/// </summary>
	float waysDist;
	/// <summary>
	/// Index into ways of the lane the walker is on or moving toward; onUp and onDown clamp it to
	/// 0..ways.Length-1.
	/// </summary>
	int currNWay;

	public string obstaclesTag = "OBSTACLE";
	public float obstacleRadius = 50;

	public string walkerName = "WALKER";
	Vector3 walkerScaleBase = Vector3.one;
	public float walkerScaleFar = 0.5f;
	public float walkerMoveTime = 0.5f;
	public float walkerSpeedRateMin = 1;
	public float walkerSpeedRateMax = 2;

	public string segsContainerName = "SEGMENTS";
	public Vector3 segsDist = new Vector3(1000, 0, 0);
	public float segsSpeedMin = 100;
	public float segsSpeedMax = 500;

	public float runTime = -1;
	public int itemsCountMax = 20;
	public int failCountMax = 5;


	/// <summary>
	/// The four live segment clones, ordered from the one behind the walker (index 0) to the
	/// farthest ahead; refreshSegs rotates them.
	/// </summary>
	GameObject[] segs;
	/// <summary>
	/// Prototype segments, kept inactive and used only as templates for Instantiate.
	/// </summary>
	GameObject[] segsProto;
	/// <summary>
	/// Entries are set to null once they have been collided with or missed, so each object triggers
	/// at most once until refreshSegs collects the tags again.
	/// </summary>
	GameObject[] items;
	GameObject[] obstacles; 
	int itemsCount;
	int failCount;

	protected override void Init() {
		// Pulls the top scroll speed toward the minimum according to simpleRate(3): a result of 0
		// keeps the full range and 1 halves it, so min 100, max 500 and rate 1 give a max of 300.
		segsSpeedMax = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * (1 - 0.5f * simpleRate(3));
		failCountMax += (int)Mathf.Floor(simpleRateStars());

		// The first pass reads ways[1], so at least two lanes are required. The lane axis comes
		// from the coordinates: the last lane with a nonzero x or y sets moveDir, and within one
		// lane a nonzero y wins over x.
		for (int i = 0; i < ways.Length;i++) {
			if (i == 0) {
				waysDist = ((Vector2)(ways[1] - ways[0])).magnitude;
			} else {
				waysDist = Mathf.Min(waysDist, ((Vector2)(ways[i] - ways[i-1])).magnitude);
			}

			if (ways[i].x != 0) {
				moveDir = Vector3.right;
			}
			if (ways[i].y != 0) {
				moveDir = Vector3.up;
			}
		}


		walker = findWithNameDeep(walkerName).GetComponent<ObjectAnimationPlayer>();
		walkerScaleBase = walker.transform.localScale;
		// Snaps the walker onto the lane closest to where it was placed and records that lane as
		// the starting one.
		currNWay = getNearestNWay();
		setWalker(currNWay);

		// Prototypes are hidden; because FindGameObjectsWithTag returns only active objects, their
		// items and obstacles are not collected by refreshSegs.
		segsProto = ObjBase.GetChilds(gameObject, segsContainerName);
		foreach (GameObject seg in segsProto) {
			seg.SetActive(false);
		}
		rndSegs = new Randomizer(segsProto.Length);
		rndItemAudios = new Randomizer(onItemAudios.Length);
		rndObstacleAudios = new Randomizer(onObstacleAudios.Length);

		// Must come after the randomizers are created, because refreshSegs draws from rndSegs.
		refreshSegs();

		initProgress();

		Menu.attachTapAction(gameObject, "button-up", onUp);
		Menu.attachTapAction(gameObject, "button-down", onDown);
	}

	public string progressBarName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";
	ProgressBar progressBar;
	ProgressBar progressFail;
	/// <summary>
	/// In fail-count mode (the level has no copper time), this adds a fail bar and a star/circle
	/// display that start full and count down; otherwise the stars come from the level's time
	/// thresholds.
	/// </summary>
	void initProgress() {
		progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
		progressBar.Init((int)getProgressMax(), 0);
		if (currLevel.timeCooper <= 0) {
			progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
			progressFail.Init(failCountMax,failCountMax);
			interFace.InitStars(failCountMax, 2, 1);
			interFace.SetProgressCircle(failCountMax, failCountMax);
		} else {
			interFace.InitStars(currLevel.timeCooper, currLevel.timeSilver, currLevel.timeGold);
		}
	}
	/// <summary>
	/// Three modes, chosen by priority: elapsed seconds when runTime is positive, else collected
	/// items when itemsCountMax is positive, else elapsed seconds against the level's copper time.
	/// Each is capped at the matching getProgressMax value.
	/// </summary>
	float getProgress() {
		if (runTime > 0) {
			return Mathf.Min(runTime,Time.time - startTime);
		}
		if (itemsCountMax > 0) {
			return Mathf.Min(itemsCountMax,itemsCount);
		}
		return Mathf.Min(currLevel.timeCooper, Time.time - startTime);
	}
	float getProgressMax() {
		if (runTime > 0) {
			return runTime;
		}
		if (itemsCountMax > 0) {
			return itemsCountMax;
		}
		return currLevel.timeCooper;
	}

	/// <summary>
	/// With no copper time, stars depend only on failures: failCountMax 5 gives 3 stars for 0
	/// fails, 2 for 1, 1 for 2 to 4, and 0 at 5.
	/// </summary>
	protected override int currStars() {
		if (currLevel.timeCooper <= 0) {
			if (failCount == 0) {
				return 3;
			}
			if (failCount == 1) {
				return 2;
			}
			if (failCount < failCountMax) {
				return 1;
			}
			return 0;
		}
		return base.currStars();
	}

	protected override void StartGame() {
		base.StartGame();
		walker.Play(0);
		startSegs();
	}

	/// <summary>
	/// Slot positions relative to the parent: slot 0 is one segsDist behind the origin, slot 1 is
	/// at it, and slots 2 and 3 are one and two segsDist ahead.
	/// </summary>
	Vector3 getSegPos(int i) {
		return segsDist * (i-1);
	}

	Randomizer rndSegs;
	Randomizer rndItemAudios;
	Randomizer rndObstacleAudios;

	/// <summary>
	/// The first call fills four slots, using prototype 0 for the two nearest and random prototypes
	/// beyond them. Later calls delete slot 0, shift the rest down and append a new random segment
	/// at slot 3. The tweens have already moved each segment back one slot, so positions line up.
	/// Either way, items and obstacles are collected again by tag afterwards.
	/// </summary>
	void refreshSegs() {
		if (segs == null) {
			segs = new GameObject[4];
			for (int i = 0; i < segs.Length;i++) {

				int n = 0;
				if (i > 1) {
					n = rndSegs.GetRandom();
				}
				segs [i] = Instantiate (segsProto [ n ], transform.position, segsProto [ 0 ].transform.rotation) as GameObject;
				segs[i].SetActive(true);
				segs[i].transform.parent = segsProto[0].transform.parent;
				segs [i].transform.localPosition = getSegPos(i);
			}
		} else {
			iTween.Stop (segs [0]);
			ObjBase.Delete (segs [0]);
			for (int i = 0; i < segs.Length-1;i++) {
				segs [i] = segs [i+1];
			}
			int j = segs.Length - 1;
			segs [j] = Instantiate (segsProto [ rndSegs.GetRandom() ], transform.position, segsProto [ 0 ].transform.rotation) as GameObject;
			segs[j].SetActive(true);
			segs [j].transform.parent = segs[0].transform.parent;
			segs [j].transform.localPosition = getSegPos(segs.Length-1);
		}
		items = GameObject.FindGameObjectsWithTag (itemsTag);
		obstacles = GameObject.FindGameObjectsWithTag (obstaclesTag);
	}

	/// <summary>
	/// Scroll speed rises linearly with progress. With a segsDist length of 1000, speeds of 100 to
	/// 500 and progress half done, speed is 300, so one slot shift takes about 3.33 s. The walker's
	/// animation speed rises across its own range at the same rate.
	/// </summary>
	void startSegs() {
		float rate = getProgress() / getProgressMax();
		float speed = segsSpeedMin + (segsSpeedMax - segsSpeedMin) * rate;
		startSegs(segsDist.magnitude / speed);
		walker.SetAnimationSpeed(walkerSpeedRateMin + (walkerSpeedRateMax - walkerSpeedRateMin) * rate);
	}
	/// <summary>
	/// Moves every segment back one slot over the same time; only the last one reports completion,
	/// calling updateSegs to continue the loop.
	/// </summary>
	void startSegs(float time) {
		for (int i = 0; i < segs.Length;i++) {

			Vector3 tp = getSegPos(i - 1);
			if (i == segs.Length - 1) {
				iTween.MoveTo(segs[i], iTween.Hash(
					"position",tp,"time",time,"islocal",true,"easetype","linear",
					"oncompletetarget",gameObject,"oncomplete","updateSegs"));
			} else {
				iTween.MoveTo(segs[i], iTween.Hash(
					"position",tp,"time",time,"islocal",true,"easetype","linear",
					"oncompletetarget",gameObject));
			}
		}
	}

	/// <summary>
	/// Acts only while the game is live, so finishing ends the scroll loop.
	/// </summary>
	void updateSegs() {
		if (started && !finished) {
			refreshSegs();
			startSegs();
		}
	}

	int getNearestNWay() {
		return getNearestNWay(walker.transform.localPosition);
	}
	/// <summary>
	/// Compares only the coordinate along moveDir; on a tie the lower lane index is kept because
	/// the test is strict.
	/// </summary>
	int getNearestNWay(Vector3 walkerPos) {
		float x = walkerPos.x;
		float y = walkerPos.y;
		int nearest = 0;
		if (moveDir.y != 0) {
			float d = Mathf.Abs(y-ways[0].y);
			for (int i = 1; i < ways.Length;i++) {
				if (Mathf.Abs(y -ways[i].y) < d) {
					d = Mathf.Abs(y -ways[i].y);
					nearest = i;
				}
			}
		}else if (moveDir.x != 0) {
			float d = Mathf.Abs(x-ways[0].x);
			for (int i = 1; i < ways.Length;i++) {
				if (Mathf.Abs(x -ways[i].x) < d) {
					d = Mathf.Abs(x -ways[i].x);
					nearest = i;
				}
			}
		}
		return nearest;
	}

	void setWalker() {
		setWalker(-1);
	}
	/// <summary>
	/// Higher lane indices shrink the walker: 4 lanes, walkerScaleFar 0.5 and lane 2 give 1 -
	/// 2*0.5/4 = 0.75 of the base scale. A value of exactly 1 disables scaling.
	/// </summary>
	Vector3 getWalkerScale(int nWay) {
		if (walkerScaleFar == 1) {
			return walkerScaleBase;
		}
		return walkerScaleBase * (1 - nWay * walkerScaleFar / ways.Length);
	}

	/// <summary>
	/// An out-of-range index falls back to the nearest lane. The coordinate off the lane axis is
	/// kept from the walker's current position, so only the lane coordinate changes.
	/// </summary>
	void setWalker(int nWay) {
		if (nWay < 0 || nWay >= ways.Length) {
			nWay = getNearestNWay(walker.transform.position);
		}
		Vector3 wayLP = ways [nWay];
		if (moveDir.x == 0) {
			wayLP.x = walker.transform.localPosition.x;
		}
		if (moveDir.y == 0) {
			wayLP.y = walker.transform.localPosition.y;
		}
		walker.transform.localPosition = wayLP;
		walker.transform.localScale = getWalkerScale(nWay);
	}
	Vector3 moveDir = Vector3.right;

	/// <summary>
	/// Same target as setWalker, but animated over walkerMoveTime with the scale tweened alongside;
	/// indices outside the lane list are ignored.
	/// </summary>
	void moveWalker(int nWay) {
		if (nWay >= 0 && nWay < ways.Length ) {
			Vector3 wayLP = ways [nWay];
			if (moveDir.x == 0) {
				wayLP.x = walker.transform.localPosition.x;
			}
			if (moveDir.y == 0) {
				wayLP.y = walker.transform.localPosition.y;
			}
			iTween.MoveTo (walker.gameObject, iTween.Hash (
				"position", wayLP, "time", walkerMoveTime, "islocal", true, "easetype", "linear"
			));
			iTween.ScaleTo(walker.gameObject,iTween.Hash(
				"scale",getWalkerScale(nWay),"time",walkerMoveTime, "easetype","linear"));
		}
	}


	/// <summary>
	/// Movement and sound happen only if clamping actually changed the lane, so pressing at the end
	/// lane is silent.
	/// </summary>
	void onUp() {
		int prevNWay = currNWay;
		currNWay = Mathf.Min (currNWay + 1, ways.Length-1);
		if (prevNWay != currNWay) { 
			moveWalker (currNWay);
			playAudio(onForwardAudio);
		}
	}
	void onDown() {
		int prevNWay = currNWay;
		currNWay = Mathf.Max (0, currNWay - 1);
		if (prevNWay != currNWay) { 
			moveWalker (currNWay);
			playAudio(onBackAudio);
		}
	}
	/// <summary>
	/// Stops the walker and the scroll, then wins if any star remains; in fail-count mode the win
	/// also reports the number of mistakes.
	/// </summary>
	void gameOver() {
		walker.Stop ();
		foreach (GameObject seg in segs) {
			iTween.Stop (seg);
		}

		int stars = currStars ();
		if (stars > 0) {
			if (currLevel.timeCooper <= 0) {
				GameWin(stars,"mistakes",failCount);
			} else {
				GameWin ();
			}
		} else {
			GameFail ();
		}
	}

	void onObstacleCollide(GameObject obj) {
		if (!finished) {
			// Index 0 is the run animation. While the hit animation (index 1) plays, further
			// obstacle contacts are ignored, and Update_This switches back to index 0 when it
			// ends.
			if (walker.GetPlayingIndex() == 0) {
				iTween.FadeTo(obj,iTween.Hash(
					"alpha",0,"time",0.5f,"easetype","linear"));
				addFailCount(onObstacleAudios[rndObstacleAudios.GetRandom()]);
				SendMessage(onObstacleMessage); 
				walker.Play(1);
			}
		}
	}
	void onItemCollide(GameObject obj) {
		if (!finished && started) {
			itemsCount += 1;
			// Removes this item from the tracked list so missObjs cannot count it later, and
			// reparents it to this object so it no longer travels with its segment.
			if (items != null) {
				for (int i = 0; i < items.Length;i++) {
					if (items[i] != null && items[i].GetInstanceID() == obj.GetInstanceID()) {
						items[i].transform.parent = transform;
						items[i] = null;
					}
				}
			}
			iTween.MoveTo(obj,iTween.Hash(
				"position",obj.transform.position + Vector3.up * 300,"time",0.5f,"easetype","linear"));
			iTween.FadeTo(obj,iTween.Hash(
				"alpha",0,"time",0.5f,"easetype","linear"));
			progressBar.SetCount (getProgress());
			playAudio(onItemAudios[rndItemAudios.GetRandom()]);
			// Untagging keeps the next refreshSegs from collecting this object again.
			obj.tag = "Untagged";
		}
	}
	/// <summary>
	/// When item missed.
	/// </summary>
	/// <param name="obj">Object.</param>
	void onItemMissed(GameObject obj) {
		if (started && !finished) {
			Debug.Log (obj.name + " missed id=" + obj.GetInstanceID ());
			iTween.FadeTo (obj, 0, 0.5f);
			addFailCount(onItemMissAudio);
			obj.tag = "Untagged";
		}
	}
	/// <summary>
	/// Collides the objects.
	/// </summary>
	/// <returns><c>true</c>, if objects was collided, <c>false</c> otherwise.</returns>
	/// <param name="objs">Objects.</param>
	/// <param name="radius">Hit distance.</param>
	/// <param name="onCollide">Call back.</param>
	bool collideObjs(GameObject[] objs, float radius, System.Action< GameObject > onCollide) {
		// Reports at most one hit per call: the first object within half a lane spacing vertically
		// and within radius overall. Its entry is then nulled so it never fires twice.
		Vector3 wp = walker.transform.position;
		if (objs != null) {
			for (int i = 0; i < objs.Length;i++) {
				if (objs[i] != null) {
					Vector3 ip = objs[i].transform.position;
					if (Mathf.Abs(ip.y-wp.y) < waysDist/2) {
						if ((ip - wp).magnitude < radius) {
							onCollide(objs[i]);
							objs[i] = null;
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	bool missObjs(GameObject[] items, System.Action< GameObject > onMiss) {
		// An item counts as missed once it is on the side the segments scroll toward and more than
		// two item radii from the walker horizontally. With segsDist (1000,0,0) and itemRadius 50,
		// an item 150 units left of the walker is flagged. At most one miss is reported per call.
		Vector3 wp = walker.transform.position;
		Vector3 sdn = -segsDist.normalized;
		if (items != null) {
			for (int i = 0; i < items.Length;i++) {
				if (items[i] != null) {
					Vector3 ip = items[i].transform.position;
					Vector3 dp = ip - wp;
					Vector3 dn = new Vector3(dp.x,0,0).normalized;
					if (dn.x == sdn.x) {
						if (Mathf.Abs(dp.x) > itemRadius * 2) {
							onMiss(items[i]);
							items[i] = null;
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The fail sound is skipped on the fail that ends the game.
	/// </summary>
	void addFailCount(AudioClip onFailAudio) {
		failCount += 1;
		if (progressFail != null) {
			progressFail.SetCount (failCountMax - failCount);
		}
		interFace.SetStars (currStars ());
		interFace.SetProgressCircle (failCountMax - failCount);
		if (failCount >= failCountMax) {
			gameOver ();
		} else {
			playAudio (onFailAudio);
		}
	}

	protected override void onKeyboardRight ()
	{
		onUp ();
	}

	protected override void onKeyboardLeft ()
	{
		onDown ();
	}


	protected override void onKeyboardUp ()
	{
		onUp();
	}
	protected override void onKeyboardDown ()
	{
		onDown ();
	}

	IEnumerator GameWin(float delay) {
		yield return new WaitForSeconds (delay);
		gameOver ();
	}

	/// <summary>
	/// Clearing started stops Update_This from calling this again. The win waits for the currently
	/// playing clip to finish, at least 0.5 s: a 2 s clip at 0.8 s gives a 1.2 s delay.
	/// </summary>
	void gameWinDelay() {
		started = false;
		float delay = 0.5f;
		AudioSource asrc = GetComponent<AudioSource> ();
		if (asrc != null && asrc.clip != null && asrc.isPlaying) {
			delay = Mathf.Max(0.5f,asrc.clip.length - asrc.time);
		}
		StartCoroutine (GameWin (delay));
	}

	protected override void Update_This () {
		if (started) {
			if (!finished) {
				// Obstacle and miss checks run only in frames without an item pickup.
				if (!collideObjs(items, itemRadius, onItemCollide)) {
					collideObjs (obstacles, obstacleRadius, onObstacleCollide);
					if (countMissedItems) {
						missObjs (items, onItemMissed);
					}
				}
			}

			if (walker.GetPlayingIndex() != 0 && !walker.IsPlaying()) {
				walker.Play (0);
			}

			// In timed mode the bar refreshes only when the whole-second count changes, tracked in
			// lastProgressTime.
			if (runTime > 0) {
				float count = Mathf.Floor(getProgress());
				if (count != lastProgressTime) {
					lastProgressTime = count;
					progressBar.SetCount (count);
				}
			}
			if (getProgress() >= getProgressMax()) {
				gameWinDelay ();
			}
		}
	}
	float lastProgressTime = -1;
}
