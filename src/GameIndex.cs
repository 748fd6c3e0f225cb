/*
 * Shows the current quest's levels on a slider that scrolls sideways, eight items to a page, and
 * closes the screen with a message that names the chosen level or the next screen. Init builds the
 * items, works out which page holds the current or last level and scrolls there through moveTo.
 * Update_This drags the slider by touch. On release, touchRelease either snaps the slider a page
 * over or, if the drag was short, opens the tapped level. startPos holds the slider's resting
 * position, and both drags and arrow steps are measured from it. Go runs the quest-complete,
 * next-quest and ad checks once the screen starts.
 */
using UnityEngine;

public class GameIndex : Game
{
	/// <summary>
	/// Items per page. Init uses it to decide whether arrows are needed and which page to start on,
	/// and MaxDist uses it to count pages.
	/// </summary>
	const int ITEMS_ON_PAGE = 8;

	public string itemsContainerName = "ITEMS";
	public string sliderName = "NAVIGATE";
	/// <summary>
	/// Horizontal distance the slider moves for one page, in its local units.
	/// </summary>
	public int pagesDX = 1363;

	GameObject[] items;
	GameObject slider;
	/// <summary>
	/// Index of the highlighted level, counted from the quest's first level. It stays -1 until Init
	/// sets it.
	/// </summary>
	int lastLevelIndex = -1;
	/// <summary>
	/// Level id from the last item tap. The level opens only if the touch ends without a drag of
	/// more than 20 units.
	/// </summary>
	string tappedID;
	Vector3 startPos;
	Vector2 lastTouchPoint = TouchObject.NULL_VECTOR2;
	TouchObject arrowLeft;
	TouchObject arrowRight;
	Menu menuExit;
	/// <summary>
	/// Static, so it survives reloads of this screen. Go skips the ad check only on the first
	/// showing.
	/// </summary>
	static bool firstStart = true;

	protected override void Init()
	{
		if( Game.currQuest == null ) Game.currQuest = LEVELS.GetQuest(0);

		GameObject[] itemObjects = GetChilds( gameObject, itemsContainerName);
		// One slot per level of the quest. For example, levels 8 to 15 give 8 slots. Child items
		// beyond that range are deleted below.
		items = new GameObject[Game.currQuest.level_idx_to - Game.currQuest.level_idx_from + 1];

		// Prefers the level just played and otherwise uses the last level reached. currLevel is
		// cleared right after, so a later visit does not reuse it.
		if( Game.currLevel != null ) lastLevelIndex = getLevelIndex( Game.currLevel.id );
		else lastLevelIndex = getLastLevelIndex();
		Game.currLevel = null;

		for (int i = 0; i < itemObjects.Length; i++)
		{
			GameIndexItem item = itemObjects[i].AddComponent<GameIndexItem>();
			RecordLevel level = getLevel(i);
			if( level != null )
			{
				item.Init( level, onTapItem );
				items[i] = itemObjects[i];
			}
			else Delete( itemObjects[i] );
			// The highlighted item gets a looping pulse up to 105 percent scale.
			if( i == lastLevelIndex )
			{
				ObjectScale anime = item.gameObject.AddComponent<ObjectScale>();
				anime.startOnAwake = true;
				anime.loop = true;
				anime.scaleTo = 1.05f;
			}
		}

		slider = findWithNameDeep( sliderName );

		startPos = slider.transform.localPosition;

		arrowLeft = getArrow("arrow-left", onLeft);
		arrowRight = getArrow("arrow-right", onRight);
		// Everything fits on one page, so the arrows are removed.
		if( items.Length <= ITEMS_ON_PAGE ) {
			Delete( arrowLeft.gameObject );
			Delete( arrowRight.gameObject );
		}

		Menu.attachTapAction(gameObject, "button-other", onOtherApps);

		Menu.attachTapAction(gameObject, "button-close", onMainMenu);

		int lastPage = 0;
		// Works out the page that holds the highlighted item. Index 9 gives ceil(10 / 8) - 1 = 1,
		// so the slider starts one pagesDX to the left.
		if( lastLevelIndex >= 0 ) lastPage = Mathf.CeilToInt( (lastLevelIndex+1) / (float)ITEMS_ON_PAGE) - 1;
		moveTo( startPos + Vector3.left*lastPage*pagesDX);
		Debug.Log( startPos + " lastLevelIndex=" + lastLevelIndex + " n=" + lastPage + " maxDist=" + MaxDist() );
	}

	int getLevelIndex( string level_id )
	{
		int level_idx = LEVELS.GetLevelIndex(level_id);
		// Turns a global level index into a quest-relative one and clamps it at 0.
		return Mathf.Max( 0, level_idx - Game.currQuest.level_idx_from );
	}

	int getLastLevelIndex()
	{
		int level_idx = LEVELS.GetLastLevelIndex();
		// Clamps the index into 0 .. quest length - 1, so the highlight lands on an item of this
		// quest.
		return Mathf.Max( 0, Mathf.Min( level_idx - Game.currQuest.level_idx_from, Game.currQuest.level_idx_to - Game.currQuest.level_idx_from ) );
	}

	RecordLevel getLevel(int index)
	{
		int idx = index + Game.currQuest.level_idx_from;
		// Returns null for indices outside the quest, and Init then deletes that child.
		if( idx < Game.currQuest.level_idx_from || idx > Game.currQuest.level_idx_to ) return null;
		return LEVELS.GetLevel(index + Game.currQuest.level_idx_from);
	}

	public override void Go()
	{
		base.Go();
		// The first matching case wins. A quest that has stars but is not yet marked complete gets
		// marked, saved and shown as complete. Otherwise, a next quest that has not started may be
		// offered. Otherwise, ads are checked, except on the first showing.
		if( ACCOUNT.GetQuestStars( Game.currQuest.id ) > 0 && !ACCOUNT.IsQuestComplete( Game.currQuest.id ) ) {
			ACCOUNT.SetQuestComplete( Game.currQuest.id );
			ACCOUNT.Save();
			OpenMenuQuestComplete();
		}
		else if( !ACCOUNT.IsQuestStarted( LEVELS.GetNextQuest( Game.currQuest ) ) ) {
			checkNextQuest();
		}
		else if( !firstStart ) CheckChartboostAds();
		firstStart = false;
	}

	void OpenMenuQuestComplete()
	{
		MenuQuestComplete menu = PUBLIC.OpenMenu("MENU-QUEST-COMPLETE").GetComponent<MenuQuestComplete>();
		menu.Init( Game.currQuest, onCloseMenuQuestComplete, onCloseMenuQuestComplete_Next );
		menu.transform.parent = transform;
	}

	void onCloseMenuQuestComplete_Next()
	{
		// If no next quest can be offered, the Next button goes to the main menu instead.
		if( !checkNextQuest() ) Close( MESSAGE_MAIN_MENU );
	}

	void onCloseMenuQuestComplete()
	{
		checkNextQuest();
	}

	bool checkNextQuest()
	{
		// Returns true only if a quest-available menu was opened.
		RecordQuest nextQuest = nextRequiredQuest();
		Debug.Log( "checkNextQuest: " + nextQuest );
		if( nextQuest != null ) {
			OpenMenuQuestAvailable( nextQuest );
			return true;
		}
		return false;
	}

	RecordQuest nextRequiredQuest()
	{
		RecordQuest nextQuest = LEVELS.GetNextQuest( Game.currQuest.id );
		if( nextQuest != null && LEVELS.IsQuestAvailable( nextQuest ) ) {
			RecordLevel level = LEVELS.GetLevel( nextQuest.level_idx_from );
			// The next quest is offered only while it is available and its first level has no
			// stars yet.
			if( level != null && ACCOUNT.GetStars( level.id ) < 1 ) return nextQuest;
		}
		return null;
	}

	void OpenMenuQuestAvailable( RecordQuest quest )
	{
		MenuQuestAvailable menu = PUBLIC.OpenMenu("MENU-QUEST-AVAILABLE").GetComponent<MenuQuestAvailable>();
		menu.Init( quest, openNextQuest );
		menu.transform.parent = transform;
	}

	void openNextQuest()
	{
		Close( MESSAGE_NEXT_QUEST );
	}

	void CheckChartboostAds()
	{
		// In the full version, a required interstitial is shown through a code-entry menu labelled
		// with the localized other-games string. Otherwise, when IAB.Available() is false or
		// either account flag is set, an interstitial is shown, or a rewarded video if there is no
		// interstitial. In the remaining case, only a required interstitial is shown.
		if( ACCOUNT.GetVersion() == RecordAccount.Version.FULL )
		{
			if( BANNER.RequiredInterstitial() )
				MenuEnterCode.EnterCode( BANNER.ShowInterstitial, null, RecordLocalization.getStringLoc("other-games").getString() );
		}
		else if( IAB.Available() == false || ACCOUNT.GetXK() || ACCOUNT.IsAdsMode() )
		{
			if( BANNER.HasInterstitial() ) BANNER.ShowInterstitial();
			else if( BANNER.HasRewardedVideo() ) BANNER.ShowRewardedVideo(null);
		}
		else if( BANNER.RequiredInterstitial() ) BANNER.ShowInterstitial();
	}

	void arrowEnable( TouchObject arrow, bool enabled )
	{
		if( arrow != null ) {
			if( enabled )ObjBase.SetAlpha( arrow.gameObject, 1 );
			else ObjBase.SetAlpha( arrow.gameObject, 0.3f );
			// A dimmed arrow also loses its collider, so it ignores taps.
			arrow.GetComponent<Collider>().enabled = enabled;
		}
	}

	TouchObject getArrow(string arrowName, System.Action onTouch)
	{
		GameObject arrowObj = findWithNameDeep( arrowName );
		// Returns null if the arrow or its TouchObject is missing; arrowEnable accepts null.
		if( arrowObj == null ) return null;
		TouchObject arrow = arrowObj.GetComponent<TouchObject>();
		if( arrow == null ) return null;
		arrow.onTouchActionExtern = onTouch;
		return arrow;
	}

	void onMainMenu()
	{
		Debug.Log( "main menu" );
		Close( MESSAGE_MAIN_MENU );
	}

	void onLeft()
	{
		if (started == false) return;
		// Steps one page from the resting position, and moveTo updates both arrows.
		moveTo( startPos + pagesDX*Vector3.right );
		tappedID = null;
	}

	void onRight()
	{
		if (started == false) return;
		moveTo( startPos + pagesDX*Vector3.left );
		tappedID = null;
	}

	void activateItem( string level_id )
	{
		// Only the first activation sets the kill message and closes the screen, so repeated taps
		// cannot open a second level.
		if( onKillMessage == null || !(onKillMessage.Length > 0) ) {
			Debug.Log( level_id );
			onKillMessage = "MESSAGE_OPEN_GAME:" + level_id;
			Close();
		}
	}

	void onTapItem( string level_id )
	{
		// A null id comes from an item with no level and opens an external store page instead.
		if( level_id == null ) Application.OpenURL( "https://play.google.com/store/apps/details?id=ru.daldaza.rooms" );
		else if (started) tappedID = level_id;
	}

	void onBuy()
	{
		Close( MESSAGE_BUY_MENU );
	}

	protected override void StartGame()
	{
		base.StartGame();
	}

	protected override void Update_This()
	{
		// Touch input is skipped while frozen. moveTo calls freeze() before each slide and
		// moveToComplete calls unfreeze().
		if( started && !frozen )
		{
			Vector2 touchPoint = TouchObject.getTouchPointScreen();
			// The first frame of a touch only records the resting position; the frames after it
			// drag the slider.
			if( touchPoint != TouchObject.NULL_VECTOR2 ) {
				if( lastTouchPoint != TouchObject.NULL_VECTOR2 ) {
					// Moves the slider by the finger's change in world-space x since the last
					// frame; y is ignored.
					Vector3 dv = Camera.main.ScreenToWorldPoint(touchPoint) - Camera.main.ScreenToWorldPoint(lastTouchPoint);
					Vector3 pos = slider.transform.localPosition + dv.x * Vector3.right;
					slider.transform.localPosition = pos;
				}
				else startPos = slider.transform.localPosition;
			}
			else if( lastTouchPoint != TouchObject.NULL_VECTOR2 ) touchRelease();

			// Stored every frame, so a release shows up as a change from a touch point to
			// NULL_VECTOR2.
			lastTouchPoint = touchPoint;
		}
	}

	/// <summary>
	/// Largest leftward offset. For 20 items it is ceil(20 / 8 - 1) = ceil(1.5) = 2 pages, which is
	/// 2726 units at the default pagesDX.
	/// </summary>
	float MaxDist() { return Mathf.CeilToInt(items.Length / (float)ITEMS_ON_PAGE - 1) * pagesDX; }

	void touchRelease()
	{
		Vector3 pos = slider.transform.localPosition;
		Vector3 dif = pos - startPos;
		float dist = dif.x;
		float maxDist = MaxDist();
		// A drag of more than 20 units counts as a swipe; a shorter one counts as a tap.
		if( Mathf.Abs(dist) > 20 ) {
			// Inside the scroll range, the drag is rounded up to whole pages in its direction:
			// -300 becomes -ceil(300 / 1363) * 1363 = -1363. Past either end, dist becomes 0 and
			// the slider snaps back.
			if( pos.x <= 0 && Mathf.Abs(pos.x) < maxDist ) dist = Mathf.Ceil(Mathf.Abs(dist) / pagesDX) * pagesDX * dist / Mathf.Abs(dist);
			else dist = 0;
			moveTo(startPos + dist * Vector3.right);
		}
		else {
			// A tap opens the level touched last and puts the slider back.
			if( tappedID != null ) activateItem(tappedID);
			slider.transform.localPosition = startPos;
		}
	}

	void moveTo(Vector3 pos)
	{
		freeze();
		Debug.Log( "moveTo: MaxDist=" + MaxDist() + " pos=" + pos );
		// At the left end only the left arrow stays active, at the start only the right arrow
		// does, and between them both are active.
		if( pos.x <= -MaxDist() ) {
			arrowEnable(arrowLeft, true);
			arrowEnable(arrowRight, false);
		}
		else if( pos.x >= 0) {
			arrowEnable(arrowLeft, false);
			arrowEnable(arrowRight, true);
		}
		else {
			arrowEnable(arrowLeft, true);
			arrowEnable(arrowRight, true);
		}
		// Slides the slider in local space over half a second; iTween then calls moveToComplete on
		// this object.
		iTween.MoveTo(slider, iTween.Hash("position", pos, "time", 0.5f, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "moveToComplete" ));
	}

	void moveToComplete()
	{
		unfreeze();
		// The position reached becomes the base for the next drag or arrow step.
		startPos = slider.transform.localPosition;
	}

	void addSign(Vector3 pos, string signName)
	{
		// Sets z to -5 and parents the new object to the slider, so it scrolls with the pages.
		pos.z = -5;
		GameObject prefab = (GameObject)Resources.Load( signName );
		GameObject obj = GameObject.Instantiate( prefab );
		obj.transform.parent = slider.transform;
		obj.transform.localPosition = pos;
	}

	void onMenuExitClose()
	{
		menuExit = null;
	}

	void onOtherApps()
	{
		Debug.Log( "other apps" );
		onKillMessage = MESSAGE_OTHER_APPS;
		Close();
	}

	protected override void onAndroidEscape()
	{
		// The back key leads to the main menu.
		onKillMessage = MESSAGE_MAIN_MENU;
		Close();
	}
}
