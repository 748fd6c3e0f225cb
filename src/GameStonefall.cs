/*
 * Runs a dodging game in which items fall one at a time from random source points toward the place
 * point with the same index, faster each round, while the player steps the walker between place
 * points. StopFly explodes the item where it lands and counts a hit when the walker is within half
 * the smallest place spacing. It then either ends the game or starts the next round, so the rounds
 * form a chain of iTween completion callbacks. Hits fill the fail bar and decide the stars.
 */
using UnityEngine;

public class GameStonefall : Game {

	public string walkerName = "WALKER";
	public float walkerMoveTime = .5f;
	public float walkerAnimationRate = 1;
	public string onWrongMessage;

	public string itemsContainer= "ITEMS";
	public string explosionsContainer= "EXPLOSIONS";
	public float itemFlyTimeMin = 1;
	public float itemFlyTimeMax = 3;
	public float scaleFrom = 1;
	public int countMax = 20;
	public int failCountMax = 5;

	public Vector2[] sourcePoints;
	public Vector2[] placePoints;

	Animation walker;
	GameObject[] items;
	ObjectExplosion[] explosions;
	Randomizer rndPoints;
	Randomizer rndItems;
	int countRound;
	int failCount;
	int walkerPlaceIndex;
	/// <summary>
	/// Stays -1 unless Init finds at least two place points; while it is -1, no landing can count
	/// as a hit.
	/// </summary>
	float explosionSize = -1;

	ProgressBar progressBar;
	ProgressBar progressFail;

	bool walkerIsMove;

	protected override int currStars () {
		if (failCount == 0) return 3;
		if (failCount == 1) return 2;
		if (failCount < failCountMax) return 1;
		return 0;
	}

	protected override void Init () {

		walker = findWithNameDeep(walkerName).GetComponent<Animation>();
		SetAnimationSpeed(walker, walker[walker.clip.name].speed * walkerAnimationRate);
		// Starts the walker at the middle place with no tween, e.g. index 2 of 5.
		moveWalkerTo(placePoints.Length / 2, 0);

		items = PUBLIC.SortByIndex(GetChilds(gameObject, itemsContainer));
		rndPoints = new Randomizer(sourcePoints.Length);
		rndItems = new Randomizer(items.Length);

		GameObject[] explosionObjs = PUBLIC.SortByIndex(GetChilds(gameObject, explosionsContainer));
		explosions = new ObjectExplosion[explosionObjs.Length];
		for (int i = 0; i < explosions.Length; i++) {
			explosions[i] = explosionObjs[i].GetComponent<ObjectExplosion>();
		}

		// Keeps the smallest gap between neighbouring places: places at x 0, 200 and 350 give 150,
		// so a hit needs the walker within 75.
		for (int i=1; i<placePoints.Length; i++) {
			float dist = (placePoints[i]-placePoints[i-1]).magnitude;
			if (i == 1) {
				explosionSize = dist;
			} else if (explosionSize > dist) {
				explosionSize = dist;
			}
		}
	
		progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(countMax, 0);
		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(failCountMax, failCountMax);

		interFace.InitStars(failCountMax, 2, 1);
		interFace.SetProgressCircle(failCountMax, failCountMax);

		Menu.AttachTouchAction(gameObject, "button-left", onLeft);
		Menu.AttachTouchAction(gameObject, "button-right", onRight);
	}

	protected override void StartGame () {
		base.StartGame();
		NextRound();
	}

	float getFlyTime () {
		// The fly time falls linearly from max to min over countMax rounds: with max 3, min 1 and
		// countMax 20, round 10 gives 2 seconds.
		float koeff = Mathf.Min(1f * countRound / countMax, 1);
		return itemFlyTimeMax - (itemFlyTimeMax - itemFlyTimeMin) * koeff;
	}

	void NextRound () {

		int item_index = rndItems.GetRandom();

		StartFly(item_index, getFlyTime());
	}

	void StartFly (int item_index, float dt) {
		GameObject item = items[item_index];
		item.SetActive(true);

		int point_index = rndPoints.GetRandom();
		Vector3 pos_from = sourcePoints[point_index];
		// Clamped so that extra source points aim at the last place.
		Vector3 pos_to = placePoints[Mathf.Min(placePoints.Length-1, point_index)];
		Vector3 scale_to, scale_from;
		
		pos_from.z = pos_to.z = item.transform.position.z;
		scale_to = item.transform.localScale; scale_from = scale_to * scaleFrom;
		item.transform.localScale = scale_from;
		iTween.ScaleTo(item, iTween.Hash("scale", scale_to, "time", dt, "easetype", "linear"));

		item.transform.position = pos_from;
		// On arrival iTween calls StopFly by name with the item index.
		iTween.MoveTo(item, iTween.Hash("position", pos_to, "time", dt, "easetype", "easeInExpo", 
		                            "oncompletetarget", gameObject, "oncomplete", "StopFly", "oncompleteparams", item_index));
	}

	void StopFly (int item_index) {
		// Explosions and items are matched by position in their index-sorted lists.
		ObjectExplosion explosion = explosions[item_index];
		explosion.transform.position = items[item_index].transform.position;
		explosion.Explode();

		Vector3 pos_from = sourcePoints[0];
		pos_from.z = items[item_index].transform.position.z;
		items[item_index].transform.position = pos_from;
		items[item_index].SetActive(false);

		Vector2 distVector = explosion.transform.position - walker.transform.position;
		if (distVector.magnitude < explosionSize/2) onDamage();

		countRound ++;
		progressBar.SetCount(countRound);

		// The fail check runs first, so a last round that also brings the final hit ends in
		// failure.
		if (failCount >= failCountMax) {
			GameFail();
			return;
		}

		if (countRound >= countMax) {
			GameWin(currStars(), "mistakes", failCount);
			return;
		}

		NextRound();
	}

	void onDamage () {

		failCount++;
		progressFail.SetCount(failCountMax - failCount);
		interFace.SetProgressCircle(failCountMax - failCount);

		SendMessage(onWrongMessage);
	}

	void moveWalkerTo (int place_index, float dt) {

		// Taps made while the walker is still moving are dropped.
		if (!walkerIsMove) {
			walkerIsMove = true;
			
			// At either end the walker tweens to the place it already stands on.
			place_index = Mathf.Min(placePoints.Length-1, Mathf.Max(0, place_index));
			Debug.Log("moveWalkerTo " + place_index);
			Vector3 pos = placePoints[place_index];
			pos.z = walker.transform.position.z;
			if (dt > 0) {
				iTween.MoveTo(walker.gameObject, iTween.Hash("position", pos, "time", dt, "easetype", "linear", "islocal", true,
				                                             "oncompletetarget", gameObject, "oncompleteparams", place_index, "oncomplete", "moveWalkerToComplete"));
				walker.Play();
			} else {
				moveWalkerToComplete(place_index);
			}
		}
	}

	void moveWalkerToComplete (int place_index) {
		Debug.Log("moveWalkerToComplete");
		Vector3 pos = placePoints[place_index];
		pos.z = walker.transform.position.z;
		// Snaps to the exact point and clears the moving flag so the next tap is accepted.
		walker.transform.position = pos;
		walkerPlaceIndex = place_index;
		walker.Stop();
		walkerIsMove = false;
	}

	void onLeft () {
		moveWalkerTo(walkerPlaceIndex - 1, walkerMoveTime);
	}

	void onRight () {
		moveWalkerTo(walkerPlaceIndex + 1, walkerMoveTime);
	}

	protected override void onKeyboardLeft () {
		onLeft();
	}

	protected override void onKeyboardRight () {
		onRight();
	}
}
