/*
 * Runs a catching game in which clones of hidden prototype items fly across the screen. An item
 * counts as caught when it touches the catcher and as lost when its flight ends. The collision and
 * flight callbacks only queue items. Update_This then deletes them, updates both bars and ends the
 * game with a win at countMax catches or a fail at failCountMax losses. Items queued after the end
 * are still removed, but they no longer change the bars or the outcome. The gaps between launches
 * and the flight times shrink as the catch count grows.
 */
using UnityEngine;
using System.Collections;

public class GameItemsCatch : Game
{
	public string catcherName = "CATCHER";
	public string itemsContainerName = "ITEMS";
	public Vector2 flyAxis = new Vector2(-1, 0);
	public Vector2 flyDist = Vector2.zero;

	public float flyTimeMin = 1.0f; // sec
	public float flyTimeMax = 3.0f; // sec
	public float delayMin = 1.0f; // sec
	public float delayMax = 3.0f; // sec

	public string progressBarName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";
	public int countMax = 20;
	public int failCountMax = 3;

	public AudioClip[] onCatchAudios;
	public AudioClip[] onLostAudios;

	public string onCatchMessage;
	public string onLostMessage;

	GameObject[] itemProtos;
	Randomizer rndItem;
	Randomizer rndCatchAudio;
	Randomizer rndLostAudio;
	ProgressBar progressBar, progressFail;
	int count, failCount;
	float nextLaunchTime = -1;

	System.Collections.ArrayList itemsCatched;
	System.Collections.ArrayList itemsLost;

	protected override void Init()
	{
		// Moves the minimum toward the maximum by the rate. With min 1, max 3 and simpleRate(3) =
		// 1, the minimum becomes 3 - 2 * 0.5 = 2; with a rate of 0 it stays 1.
		flyTimeMin = flyTimeMax - (flyTimeMax - flyTimeMin) * (1f - 0.5f * simpleRate(3));
		delayMin = delayMax - (delayMax - delayMin) * (1f - 0.5f * simpleRate(3));
		// The fractional part of simpleRateStars is dropped.
		failCountMax += Mathf.FloorToInt(simpleRateStars());

		GameObject catcher = findWithNameDeep(catcherName);
		catcher.AddComponent<ObjectCollider>().onCollision = onCollide;

		itemProtos = GetChilds(gameObject, itemsContainerName);
		// The prototypes stay hidden; only their clones fly.
		foreach(GameObject obj in itemProtos) obj.SetActive(false);
		rndItem = new Randomizer( itemProtos.Length );

		progressBar = findWithNameDeep(progressBarName).GetComponent<ProgressBar>();
		progressBar.Init(countMax, 0);

		progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
		// The fail bar starts full and counts down the misses that remain.
		progressFail.Init( failCountMax, failCountMax);

		interFace.InitStars(failCountMax, 2, 1);
		interFace.SetProgressCircle(failCountMax, failCountMax);

		itemsCatched = new System.Collections.ArrayList();
		itemsLost = new System.Collections.ArrayList();

		rndCatchAudio = new Randomizer( onCatchAudios.Length );
		rndLostAudio = new Randomizer( onLostAudios.Length );
	}

	protected override int currStars()
	{
		// 0 misses give 3 stars, 1 miss gives 2, and any count below failCountMax gives 1.
		if( failCount == 0 ) return 3;
		if( failCount == 1 ) return 2;
		if( failCount < failCountMax ) return 1;
		return 0;
	}

	protected override void StartGame()
	{
		base.StartGame();

		nextLaunchTime = Time.time + getDelay();
	}

	float getRated( float tFrom, float tTo, float rate )
	{
		// Returns a random value in a window a quarter of the span wide. The window slides from
		// the top of the span at rate 0 to the bottom at rate 1. For 1 to 3, rate 0 gives 2.5 to 3
		// and rate 1 gives 1 to 1.5.
		float dtTotal = tTo - tFrom;
		float dt = 0.25f * dtTotal;
		float _tTo = tTo - dt;
		float _tFrom = tFrom - tTo + dt;
		float windowStart = _tFrom*rate + _tTo;
		float windowEnd = windowStart + dt;
		return Random.Range(windowStart, windowEnd);
	}

	float getFlyTime()
	{
		// The rate reaches 1 at five sixths of countMax, for example count 17 of 20, so the
		// fastest timing starts before the end.
		float rate = Mathf.Min(1, 1.2f * count / countMax);
		float t = getRated(flyTimeMin, flyTimeMax, rate);
		Debug.Log( "flyTime=" + t );
		return t;
	}

	float getDelay()
	{
		float rate = Mathf.Min(1, 1.2f * count / countMax);
		float t = getRated(delayMin, delayMax, rate);
		Debug.Log( "delay=" + t );
		return t;
	}

	void onCollide(GameObject item)
	{
		Debug.Log( item.name );
		// The item is only queued here; Update_This applies the catch.
		if( !finished ) itemsCatched.Add(item);
	}

	void launchItem()
	{
		GameObject proto = itemProtos[rndItem.GetRandom()];
		GameObject item = Instantiate(proto);
		item.SetActive(true);
		item.transform.position = proto.transform.position;
		item.transform.parent = transform;

		float flyTime = getFlyTime();

		Vector3 flyVec = item.transform.position;
		// With flyAxis (-1, 0), the target x is -x + flyDist.x, which mirrors the start across the
		// world origin: 600 goes to -600. The y position moves only by flyDist.y.
		flyVec.x += 2*flyAxis.x * flyVec.x + flyDist.x;
		flyVec.y += 2*flyAxis.y * flyVec.y + flyDist.y;
		// The flight is linear in world space. On arrival, onFlyComplete receives the item as a
		// loss.
		iTween.MoveTo(item, iTween.Hash("position", flyVec, "time", flyTime, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onFlyComplete", "oncompleteparams", item ) );
	}

	void onFlyComplete(GameObject item)
	{
		itemsLost.Add(item);
		iTween.Stop(item);
	}

	protected override void Update_This()
	{
		// Catches are handled before losses, so a win in the same frame comes before a fail.
		if( itemsCatched.Count > 0 ) {
			count += itemsCatched.Count;
			for( int i = 0; i < itemsCatched.Count; i ++ ) Delete( (GameObject)itemsCatched[i] );
			itemsCatched.Clear();
			if( !finished ) {
				progressBar.SetCount(count);
				if( count >= countMax ) {
					finished = true;
					GameWin(currStars(), "missed", failCount);
				}
				else {
					playAudio(onCatchAudios[rndCatchAudio.GetRandom()]);
					SendMessage(onCatchMessage);
				}
			}
		}
		if( itemsLost.Count > 0 ) {
			failCount += itemsLost.Count;
			for( int i = 0; i < itemsLost.Count; i ++ ) Delete( (GameObject)itemsLost[i] );
			itemsLost.Clear();
			if( !finished ) {
				progressFail.SetCount(failCountMax - failCount);
				interFace.SetProgressCircle(failCountMax - failCount);
				if( failCount >= failCountMax ) {
					finished = true;
					GameFail();
				}
				else {
					playAudio(onLostAudios[rndLostAudio.GetRandom()]);
					SendMessage(onLostMessage);
				}
			}
		}
		// nextLaunchTime stays -1 until StartGame, so nothing launches before the game starts.
		if( !finished && nextLaunchTime >= 0 && Time.time >= nextLaunchTime) {
			launchItem();
			nextLaunchTime = Time.time + getDelay();
		}
	}
}
