/*
 * Runs one level scene from load to exit, using the record in the static currLevel, which is kept
 * from SetCurrLevel or looked up by scene name. Start freezes the scene and fades darkness down,
 * then Go either starts play or waits for the intro menu's start message. Update counts paused
 * time through the shared static pauseCount, derives stars from elapsed time, and fails the level
 * when the copper time runs out. Win and fail record results, play a sound and show a result menu.
 * Menu messages set onKillMessage and call Close, which fades darkness up before Kill sends that
 * message and deletes this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Game : ObjBase {

	#region Menu Messages
	/// <summary>
	/// Names sent through onKillMessage when Kill runs; CatchMessage assigns the restart, next game
	/// and index menu ones.
	/// </summary>
	public const string MESSAGE_RESTART_GAME = "MESSAGE_RESTART_GAME";
	public const string MESSAGE_NEXT_GAME = "MESSAGE_NEXT_GAME";
	public const string MESSAGE_NEXT_QUEST = "MESSAGE_NEXT_QUEST";
	public const string MESSAGE_MAIN_MENU = "MESSAGE_MAIN_MENU";
	public const string MESSAGE_INDEX_MENU = "MESSAGE_INDEX_MENU";
	public const string MESSAGE_OPEN_GAME = "MESSAGE_OPEN_GAME";
	public const string MESSAGE_BUY_MENU = "MESSAGE_BUY_MENU";
	public const string MESSAGE_OTHER_APPS = "MESSAGE_OTHER_APPS";

	public static int bannerRoundCount;
	#endregion

	/// <summary>
	/// Static, so the first camera kept by removeCamera stays the reference in later scenes.
	/// </summary>
	protected static Camera mainCam;
	/// <summary>
	/// Static state shared by every Game: currGame is set in Awake, while closedPageId and
	/// lastOnKillMessage are set in Kill and outlive the deleted object.
	/// </summary>
	protected static Game currGame;
	protected static RecordLevel currLevel;
	protected static RecordQuest currQuest;
	protected static GameObject pageIndex;
	protected static string closedPageId;
	protected static string lastOnKillMessage;

	public string onGoMessage;

	public bool interfaceOn = true;
	public AudioClip soundEnvironment;
	public AudioClip soundStart;
	public AudioClip soundWin;
	public AudioClip soundFail;
	public string messageToStart;
	public string messageToWin;
	public string messageToFail;
	public string onStartMessage;
	public string onFinishMessage;
	public string onWinMessage;
	public string onFailMessage;
	public string onKillMessage;
	
	protected Interface interFace;
	/// <summary>
	/// A negative value means play has not started; Update handles keys and the timer only once
	/// this is zero or above.
	/// </summary>
	protected float startTime = -1;
	protected bool killThis;
	protected bool closeThis;
	protected bool ready;
	protected bool finished;
	protected bool started;
	private float pauseTime = -1;
	private bool paused;
	private bool playVideo;
	private bool soundStartPlaying;

	/// <summary>
	/// Raised and lowered from outside; any value above zero pauses this game on the next Update.
	/// </summary>
	public static int pauseCount = 0;

	public static RecordQuest GetCurrQuest(){
		return currQuest;
	}

	public static void SetCurrQuest(RecordQuest quest){
		currQuest = quest;
	}

	public static RecordLevel GetCurrLevel(){
		return currLevel;
	}

	public static void SetCurrLevel(RecordLevel level){
		currLevel = level;
	}

	public bool Ready(){
		return ready;
	}

	/// <summary>
	/// Starts at -1 so that the first star value always differs and is pushed to the interface.
	/// </summary>
	private int lastStars = -1;

	private static Dictionary<string, int> bi;

	/// <summary>
	/// Order matters: currLevel must be set before initInterface reads its times, and Init runs
	/// last so subclasses can use interFace.
	/// </summary>
	void Awake(){
		Debug.Log ("------ Game.Awake: name=" + name);
		Debug.Log ("― " + (int)("―"[0]));
		// A level already set through SetCurrLevel wins over the lookup by scene name.
		if (currLevel == null)
			currLevel = defineRecordLevel ();
		initROOT ();
		removeCamera ();
		transform.parent = ROOT.transform;
		currGame = this;
		if (interfaceOn)
			initInterface ();
		SoundManager.init ();
		SoundManager.MANAGER.startSound (soundEnvironment);
		SoundManager.MANAGER.setVolume (1.0f);
        if (!ACCOUNT.GetMusicState())
            SoundManager.MANAGER.Mute();
        Init();
		ready = true;
	}

	private RecordLevel defineRecordLevel(){
		string visual = Application.loadedLevelName;
		return LEVELS.GetLevelByVisual (visual);
	}

	public void Start(){

		// Stays frozen until the darkness has faded down and Go unfreezes it.
		freeze ();
		PUBLIC.downDarkness (Go);
		if (interfaceOn && currLevel != null)
			outMenuIntro ();
	}

	/// <summary>
	/// After a one-second wait, accounts that are without IAB, flagged by GetXK or in ads mode get
	/// an interstitial if one is ready, else a rewarded video. Other accounts get one only when not
	/// FULL and BANNER requires it.
	/// </summary>
	IEnumerator CheckChartboostAds(){
		yield return new WaitForSeconds(1);
        if (!IAB.Available() || ACCOUNT.GetXK() || ACCOUNT.IsAdsMode())
        {
            if (BANNER.HasInterstitial())
                BANNER.ShowInterstitial();
            else if (BANNER.HasRewardedVideo())
                BANNER.ShowRewardedVideo(null);
        } 
        else if (ACCOUNT.GetVersion() != RecordAccount.Version.FULL && BANNER.RequiredInterstitial()) 
        {
            BANNER.ShowInterstitial();
        }
    }

    /// <summary>
    /// Volume drops to 0.3 while the start clip plays; Update restores 1.0 once this object's
    /// AudioSource stops.
    /// </summary>
    protected void SoundStartPlay(){

		if (soundStart != null) {
			SoundManager.MANAGER.setVolume (0.3f);
			playAudio (soundStart);
            soundStartPlaying = true;
        }
	}

	/// <summary>
	/// Reuses an existing INTERFACE child or loads the prefab from Resources. A timed level, one
	/// with timeCooper above zero, gets its full time and star limits shown.
	/// </summary>
	private void initInterface(){
		string interName = "INTERFACE";
        GameObject gameObj = findWithNameDeep(interName);
        if (gameObj == null)
            gameObj = Instantiate(Resources.Load(interName), transform.position, transform.rotation) as GameObject;
        gameObj.transform.parent = transform;
        gameObj.name = interName;
        interFace = gameObj.GetComponent<Interface>();
		if (currLevel != null && currLevel.timeCooper > 0f) {
			outTime (currLevel.timeCooper);
			interFace.InitStars (currLevel.timeCooper, currLevel.timeSilver, currLevel.timeGold);
		}
	}

	/// <summary>
	/// Called when the darkness has faded down. Without a level or interface there is no intro menu
	/// to send MENU_MESSAGE_START, so play starts here.
	/// </summary>
	public virtual void Go(){
		unfreeze ();
		if (onGoMessage != null)
			SendMessage (onGoMessage);
		if (currLevel == null || ! interfaceOn)
			StartGame ();
	}

	/// <summary>
	/// started lets Update count stars and time; pauseTime is reset with startTime.
	/// </summary>
	protected virtual void StartGame (){
		startTime = Time.time;
		pauseTime = Time.time;
		started = true;
        FLURRY.levelStart(currLevel);
    }

	private void outMenuIntro(){
        MenuStartEndGame menu = PUBLIC.OpenMenu("MENU-INTRO").GetComponent<MenuStartEndGame>();
        // Start opens the intro only with a level record.
        menu.Init(currLevel.txt_title.getString(), null, currLevel.txt_intro.getString(), currLevel.audio_intro, 0);
		menu.transform.parent = transform;
        // Ads are checked only from the second level in LEVELS onward, index above zero.
        if (currLevel != null && LEVELS.GetLevelIndex(currLevel.id) > 0)
            StartCoroutine(CheckChartboostAds());
    }

    /// <summary>
    /// Waits one second so the win sound and messages come before the menu.
    /// </summary>
    private IEnumerator outMenuWinIE(int stars, string strResult)
    {
        yield return new WaitForSeconds(1);
        outMenuWin(stars, strResult);
    }

    private void outMenuWin(int stars, string strResult){
        MenuStartEndGame menu = PUBLIC.OpenMenu("MENU-WIN").GetComponent<MenuStartEndGame>();
        menu.Init(null, strResult, currLevel.txt_finish.getString(), currLevel.audio_finish, stars);
		menu.transform.parent = transform;
	}

	private void outMenuFail(){
        MenuStartEndGame menu = PUBLIC.OpenMenu("MENU-FAIL").GetComponent<MenuStartEndGame>();
        menu.Init(null, null, currLevel.txt_fail.getString(), currLevel.audio_fail, 0);
		menu.transform.parent = transform;
	}

	protected virtual void Init(){

	}

	/// <summary>
	/// Formats seconds; for example 75.4 with digital gives "1:15", 65 gives "1:05", and 9 without
	/// digital gives "9 " followed by the localized "sec" word. Seconds are zero-padded only when
	/// minutes are shown.
	/// </summary>
	protected string getTimeMinSec(float time, bool digital){
		int m = Mathf.FloorToInt (time / 60f);
		int s = Mathf.FloorToInt (time - m * 60f);
		string strSec = s.ToString ();
        if (!digital)
        {
            strSec = strSec + " " + RecordLocalization.getStringLoc("sec").getString();
        }
        if (m > 0) {
			if (s < 10)
				strSec = "0" + strSec; 
			if (digital)
				strSec = m.ToString () + ":" + strSec;
			else
				strSec = m.ToString () + RecordLocalization.getStringLoc("min").getString() + " " + strSec;
		}
		return strSec;
	}

	/// <summary>
	/// The circle's maximum and value are rounded to whole seconds. For example, 29.6 seconds left
	/// shows 30 with the label "29", since no minutes are shown.
	/// </summary>
	private void outTime(float time){
		if (interFace != null) {
			interFace.SetProgressCircle (Mathf.RoundToInt (currLevel.timeCooper), Mathf.RoundToInt (time), getTimeMinSec(time, true));
		}
	}

	/// <summary>
	/// Limits are inclusive. With gold 20, silver 40 and copper 60, an elapsed time of 35 gives 2
	/// stars and 61 gives 0; untimed levels always give 0.
	/// </summary>
	protected virtual int currStars(){
        if (currLevel != null && currLevel.timeCooper > 0f)
        {
            float dt = Time.time - startTime;
            if (dt <= currLevel.timeGold) return 3;
            if (dt <= currLevel.timeSilver) return 2;
            if (dt <= currLevel.timeCooper) return 1;
        }
		return 0;
	}
	
	void Update(){
        Update_This_Always();
        // Keys are handled only between the start of play and the finish or kill.
        if (!finished && !killThis && startTime >= 0f)
            checkAndroidButtons();

        if (soundStartPlaying && GetComponent<AudioSource>() != null && GetComponent<AudioSource>().isPlaying == false)
        {
            soundStartPlaying = false;
            SoundManager.MANAGER.setVolume(1.0f);
        }

        if (! killThis && ! closeThis) {
			// Pause starts on the first frame pauseCount is positive. On resume, startTime moves
			// forward by the paused span: starting at 10 with a pause from 30 to 45 gives
			// startTime 25, so the timer skips the pause.
			if (pauseCount > 0 && ! paused) {
				paused = true;
				pauseTime = Time.time;
				onPauseStart ();
			}
			if (paused && pauseCount <= 0) {
				float dt = Time.time - pauseTime;
				startTime += dt;
				paused = false;
				onPauseEnd ();
			}
		}

		// While paused nothing below runs, not even a pending Kill or Close.
		if (! paused) {

			if (! killThis && ! closeThis)
				Update_This ();

			// A pending kill or close waits until this object's AudioSource has stopped, so a win
			// or fail sound plays out.
			if ((closeThis || killThis) && (GetComponent<AudioSource>() == null || GetComponent<AudioSource>().isPlaying == false)){
				if (killThis)
					Kill ();
				else if (closeThis){
					// Cleared before Close so the close starts only once.
					closeThis = false;
					Close ();
				}
			} else {
				if (started && startTime >= 0f && currLevel != null) {
					int stars = currStars ();
                    // The interface is updated only when the star count changes.
                    if (interFace != null && stars != lastStars)
                    {
                        interFace.SetStars(stars);
                        lastStars = stars;
                    }
                    if (currLevel.timeCooper > 0f) {
						float dt = Time.time - startTime;
						if (dt <= currLevel.timeCooper) {
							outTime (currLevel.timeCooper - dt);
						} else {
							// Time ran out: started is cleared first so the failure fires only
							// once, and finished so a later win message ends nothing.
							outTime(0f);
							started = false;
							finished = true;
							GameFail ();
						}
					}
				}
			}
		}
	}

	protected virtual void onPauseStart() {
	
	}

	protected virtual void onPauseEnd(){

	}

	protected virtual void Update_This_Always(){
	
	}

	protected virtual void Update_This(){
		
	}

	/// <summary>
	/// Passed to riseDarkness by Close, so it runs once the screen is dark. The video plays only
	/// after MENU_MESSAGE_NEXT set playVideo and the level names a video.
	/// </summary>
	public void Kill(){
		Debug.Log ("------- Scene.Kill: name=" + name);
		killThis = false;
        if (currLevel != null)
            closedPageId = currLevel.id;
        else
            closedPageId = null;
        lastOnKillMessage = onKillMessage;
        if (playVideo && currLevel.video != null && currLevel.video.Length > 0)
            Handheld.PlayFullScreenMovie(
                currLevel.video,
                Color.white,
                FullScreenMovieControlMode.Hidden,
                FullScreenMovieScalingMode.AspectFill
            );
        SendMessage (onKillMessage);
		Delete ();
	}

	/// <summary>
	/// Keeps the first main camera seen and destroys every other MainCamera-tagged object when more
	/// than one exists.
	/// </summary>
	protected void removeCamera(){
		if (mainCam == null)
			mainCam = Camera.main;

		GameObject[] arrCams = GameObject.FindGameObjectsWithTag ("MainCamera");
		if (arrCams != null && arrCams.Length > 1) {
			foreach (GameObject obj in arrCams) {
				if (obj.GetComponent<Camera> ().GetInstanceID () != mainCam.GetInstanceID ())
					DestroyImmediate (obj);
			}
		}
	}

	protected void setAnimation(GameObject obj, AnimationClip clip){
		setAnimation (obj, clip, 1f);
	}

	/// <summary>
	/// Adds the Animation component and clip if missing. A negative speed starts at the clip's end,
	/// so it plays backwards.
	/// </summary>
	protected void setAnimation(GameObject obj, AnimationClip clip, float speed){
		Animation anim = obj.GetComponent<Animation> ();
		if (anim == null)
			anim = obj.AddComponent<Animation> ();
		if (anim.GetClip (clip.name) == null)
			anim.AddClip (clip, clip.name);
		anim.clip = clip;
		AnimationState currState = anim [clip.name];
		currState.speed = speed;
		if (speed >= 0)
			currState.time = 0;
		else
			currState.time = currState.length;
		anim.Play ();
	}

	/// <summary>
	/// Unlike currStars, the limits here are strict, and a win never gives fewer than 1 star. With
	/// gold 20 and silver 40, a finish at 30 gives 2 and one at 50 gives 1. Untimed levels get 1
	/// star and no result text.
	/// </summary>
	protected void GameWin(){
		int stars = 1;
        string strRes = null;
		float dt = Time.time - startTime;
		if (currLevel != null && currLevel.timeCooper > 0f) {
            if (dt < currLevel.timeGold) stars = 3;
            else if (dt < currLevel.timeSilver) stars = 2;
            strRes = RecordLocalization.getStringLoc("time").getString() + ": " + getTimeMinSec (dt, false);
        }
		GameWin (stars, dt, strRes);
	}

	protected void GameWin(int stars, float dt){
		string strRes = RecordLocalization.getStringLoc("time").getString() + ": " + getTimeMinSec (dt, false);
		GameWin (stars, dt, strRes);
	}

	/// <summary>
	/// A value of 0 is shown with the localized "no" word instead of the digit.
	/// </summary>
	protected void GameWin(int stars, string strLocKey, int val){
		string strVal = val.ToString ();
		if (val == 0)
			strVal = RecordLocalization.getStringLoc("no").getString();
		string strRes = RecordLocalization.getStringLoc(strLocKey).getString() + ": " + strVal;
		GameWin (stars, Time.time - startTime, strRes);
	}

    protected void GameWin(int stars, string strRes) {
        GameWin(stars, Time.time - startTime, strRes);
    }

    /// <summary>
    /// Every other GameWin overload ends here: it stops the timer, records the stars, plays the
    /// sound and sends the win and then the finish message before the delayed menu.
    /// </summary>
    protected void GameWin(int stars, float time, string strRes){
		started = false;
		FLURRY.levelComplete (currLevel.id, stars, time);
        ACCOUNT.AddResults(currLevel.id, stars);
        playAudio (soundWin);
		SendMessage (onWinMessage);
		SendMessage (onFinishMessage);
        StartCoroutine(outMenuWinIE(stars, strRes));
	}

	/// <summary>
	/// Records 0 stars and opens the fail menu at once, without the delay used on a win.
	/// </summary>
	protected void GameFail(){
		started = false;
		FLURRY.levelFailed (currLevel.id);
		ACCOUNT.AddResults (currLevel.id, 0);
		playAudio (soundFail);
		outMenuFail ();
		SendMessage (onFailMessage);
		SendMessage (onFinishMessage);
	}
	
	public void Close(string onKillMessage){
		this.onKillMessage = onKillMessage;
		Close ();
	}

	/// <summary>
	/// The onClose hook runs before the fade; Kill follows when the darkness is up.
	/// </summary>
	public void Close(){
		onClose ();
		PUBLIC.riseDarkness (Kill);
	}

	protected virtual void onClose(){
	
	}

	void OnDestroy(){
		Debug.Log (name + " destroyed");
	}

	public static Game GetPage (){
		return currGame;
	}

	protected int getStars(){
        return -1;
	}

	protected void saveStars(int stars){
	}

	public static bool isAvailable(int pageNumber){
        return false;
	}

	protected float simpleRate(){
		return simpleRate (5);
	}

	/// <summary>
	/// Failures in a row divided by failsMax, capped at 1: 2 of 5 gives 0.4 and 7 gives 1. Without
	/// a level it gives 0.
	/// </summary>
	protected float simpleRate(int failsMax){
        if (currLevel != null) {
            int fails = ACCOUNT.GetFailsInRow(currLevel.id);
            return Mathf.Min (1f, (float) fails / (float) failsMax);
		}
		return 0;
	}

	/// <summary>
	/// 0 stars gives 1, 2 stars gives about 0.33 and 3 gives 0.
	/// </summary>
	protected float simpleRateStars(){
        if (currLevel == null)
            return 1f;
        int stars = ACCOUNT.GetStars (currLevel.id);
		return (3f - stars) / 3f;
	}

	protected virtual void onAndroidHome(){
	Debug.Log ("onAndroidHome");
	}

	protected virtual void onAndroidEscape(){
		Debug.Log ("onAndroidEscape");
		if (interFace != null)
			interFace.onPause ();
	}

	protected virtual void onAndroidMenu(){
	Debug.Log ("onAndroidMenu");
	}

	protected virtual void onKeyboardLeft(){
	Debug.Log ("onKeyboardLeft");
	}

	protected virtual void onKeyboardRight(){
	Debug.Log ("onKeyboardRight");
	}

	protected virtual void onKeyboardUp(){
	Debug.Log ("onKeyboardUp");
	}

	protected virtual void onKeyboardDown(){
	Debug.Log ("onKeyboardDown");
	}

	/// <summary>
	/// Each key is tested on its own, so several hooks can fire in the same frame.
	/// </summary>
	private void checkAndroidButtons(){

		if (Input.GetKeyDown (KeyCode.Escape)) {
			onAndroidEscape ();
		}

		if (Input.GetKeyDown (KeyCode.Home)) {
			onAndroidHome ();
		}

		if (Input.GetKeyDown (KeyCode.Menu)) {
			onAndroidMenu ();
		}

		if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			onKeyboardLeft();
		}

		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			onKeyboardRight();
		}
		
		if (Input.GetKeyDown (KeyCode.UpArrow)) {
			onKeyboardUp();
		}
		
		if (Input.GetKeyDown (KeyCode.DownArrow)) {
			onKeyboardDown();
		}

	}

	protected virtual void CatchMessage_This(string message){}

	/// <summary>
	/// MENU_MESSAGE_START comes from the intro menu and begins play. The menu choices set the
	/// message Kill will send and close the scene. Any other message is matched against
	/// messageToWin and messageToFail, with finished letting only the first one end the level.
	/// CatchMessage_This then sees every message.
	/// </summary>
	protected override void CatchMessage (string message)	{
        switch (message) {
                case "MENU_MESSAGE_START":
                SendMessage(onStartMessage);
                SoundStartPlay();
                StartGame();
			break;
		//NEXT VIDEO
                case "MENU_MESSAGE_NEXT" :
                onKillMessage = Game.MESSAGE_NEXT_GAME;
                playVideo = true;
                Close();
                break;
		//REPLAY
                case "MENU_MESSAGE_REPLAY" :
                onKillMessage = Game.MESSAGE_RESTART_GAME;
                Close();
                break;
		//MAIN MENU
                case "MENU_MESSAGE_MAIN" :
                // An abort is logged only if play had started.
                if (started)
                    FLURRY.levelAbort(currLevel);
                onKillMessage = Game.MESSAGE_INDEX_MENU;
                Close ();
                break;
                default:
                if (message == messageToWin && !finished)
                {
                    finished = true;
                    GameWin();
                }
                if (message == messageToFail && !finished)
                {
                    finished = true;
                    GameFail();
                }
                break;
        }
        CatchMessage_This (message);
	}
}
