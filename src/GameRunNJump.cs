/*
 * Runs a fixed-length runner round: the runner can jump or duck from its running state while
 * tagged obstacles and bonuses are spawned one at a time and played through their own animations.
 * Obstacle passes get shorter as the run goes on. Collisions reported by the runner component
 * change the fail count but only set flags; Update_This then applies the fail display, the damage
 * effects and game failure. Reaching runTime ends the round with GameWin and the current stars.
 */
using UnityEngine;
using System;

public class GameRunNJump : Game {
	#region vars

	enum RunState {
		RUN,JUMP,DOWN
	};

	GameRunNJump_Runner runner;

	/// <summary>
	/// Starts as RUN; Update_This_Always returns it to RUN when a jump or duck clip stops playing.
	/// </summary>
	RunState runState;//"RUN","JUMP","DOWN"
	GameObject objDamage;
	/// <summary>
	/// Full scale of the damage indicator, which is kept shrunk to zero until a hit.
	/// </summary>
	Vector3 objDamageScale;

	/// <summary>
	/// The run time.
	/// </summary>
	public float runTime = 15;
	/// <summary>
	/// The max fail count.
	/// </summary>
	public int maxFailCount = 3;

	/// <summary>
	/// The name of the runner.
	/// </summary>
	public string runnerName = "RUNNER";
	/// <summary>
	/// The name of the damage.
	/// </summary>
	public string damageName;
	/// <summary>
	/// The damage time.
	/// </summary>
	public float damageTime = 2;
	/// <summary>
	/// The clip run.
	/// </summary>
	public AnimationClip clipRun;
	/// <summary>
	/// The clip jump.
	/// </summary>
	public AnimationClip clipJump;
	/// <summary>
	/// The clip down.
	/// </summary>
	public AnimationClip clipDown;
	/// <summary>
	/// The run clip speed.
	/// </summary>
	public float runClipSpeed = 1f;

	GameObject[] obstacles;
	GameObject obstacle;
	Randomizer obstacleRnd;
	/// <summary>
	/// The name the button jump.
	/// </summary>
	public string buttonJumpName = "button-jump";
	/// <summary>
	/// The name of the button down.
	/// </summary>
	public string buttonDownName = "button-down";
	/// <summary>
	/// The audio jump.
	/// </summary>
	public AudioClip audioJump;
	/// <summary>
	/// The audio down.
	/// </summary>
	public AudioClip audioDown;
	/// <summary>
	/// The audio run.
	/// </summary>
	public AudioClip[] audioRun;

	/// <summary>
	/// The audio damage.
	/// </summary>
	public AudioClip audioDamage;
	/// <summary>
	/// The on damage message.
	/// </summary>
	public string onDamageMessage;
	/// <summary>
	/// The min obstacle delay.
	/// </summary>
	public float minObstacleDelay = 2;
	/// <summary>
	/// -1 means no obstacle is scheduled yet; updateObstacle then schedules the first one
	/// maxObstacleDelay ahead.
	/// </summary>
	float nextObstacleTime = -1;
	/// <summary>
	/// The min obstacle time.
	/// </summary>
	public float minObstacleTime = 3;
	/// <summary>
	/// The max obstacle time.
	/// </summary>
	public float maxObstacleTime = 5;
	/// <summary>
	/// The max obstacle delay.
	/// </summary>
	public float maxObstacleDelay = 4;
	/// <summary>
	/// Time the current obstacle appeared, or -1 when there is none; availableBonus uses it.
	/// </summary>
	float startObstacleTime = -1;


	GameObject bonus;
	GameObject[] bonuses;
	Randomizer bonusRnd;
	/// <summary>
	/// The name of the catch set.
	/// </summary>
	public string catchSetName;
	/// <summary>
	/// The audio bonus.
	/// </summary>
	public AudioClip audioBonus;
	/// <summary>
	/// The min bonus delay.
	/// </summary>
	public float minBonusDelay = 5;
	/// <summary>
	/// The maximum bonus delay.
	/// </summary>
	public float maxBonusDelay = 10;
	/// <summary>
	/// -1 until updateBonus schedules the first bonus.
	/// </summary>
	float nextBonusTime = -1;

	/// <summary>
	/// The name of the progress bar.
	/// </summary>
	public string progressBarName = "PROGRESS";
	/// <summary>
	/// The name of the progress fail.
	/// </summary>
	public string progressFailName = "PROGRESS-FAIL";

	ProgressBarSlider progressBar;
	ProgressBar progressFail;

	int failCount;
	/// <summary>
	/// failCount as of the last display update, so updateProgressFail can tell a new hit from a
	/// bonus refund.
	/// </summary>
	int lastFailCount;
	/// <summary>
	/// Set by the bump handlers and consumed in Update_This, which keeps display work out of the
	/// collision callback.
	/// </summary>
	bool doProgressFail;

	/// <summary>
	/// Shared by obstacle and bonus bumps so that a repeat bump within one frame is dropped.
	/// </summary>
	float lastBumpTime = -1;

	/// <summary>
	/// Set when the last life is lost; Update_This clears it and calls GameFail once.
	/// </summary>
	bool doGameFail;

	#endregion

	protected override void Init() {
		// Raises the lower bound of the obstacle time range according to simpleRate(3): 0 keeps
		// the range and 1 keeps only its top three quarters, so 3 to 5 s with rate 1 becomes 3.5
		// to 5.
		minObstacleTime = maxObstacleTime - (maxObstacleTime - minObstacleTime) * (1 - 0.25f * simpleRate(3));

		// Creates the progress bar, scaled in hundredths of a second.
		updateProgressBar ();

		progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
		progressFail.Init(maxFailCount,maxFailCount);

		GameObject go = findWithNameDeep (runnerName);
		// Reuses a runner component already on the object or adds one, then hooks onBump so
		// collisions are reported here.
		runner = go.GetComponent<GameRunNJump_Runner>();
		if (runner == null) {
			runner = go.AddComponent<GameRunNJump_Runner> ();
		}
		runner.onBump = onBump;

		objDamage = findWithNameDeep(damageName);
		if (objDamage != null) {
			objDamageScale = objDamage.transform.localScale;
			objDamage.transform.localScale = Vector3.zero;
		}


		// All tagged obstacles and bonuses start hidden; updateObstacle and updateBonus activate
		// them one at a time.
		obstacles = GameObject.FindGameObjectsWithTag("OBSTACLE");
		foreach (GameObject obstacle in obstacles) {
			obstacle.SetActive(false);
		}
		obstacleRnd = new Randomizer(0,obstacles.Length);

		bonuses = GameObject.FindGameObjectsWithTag("BONUS");
		foreach (GameObject bonus in bonuses) {
			bonus.SetActive(false);
		}
		bonusRnd = new Randomizer(0,bonuses.Length);
		interFace.SetProgressCircle(maxFailCount,maxFailCount,maxFailCount.ToString());
		interFace.InitStars (maxFailCount, 2, 1);

		initButton ();
	}

	protected override void StartGame() {
		base.StartGame ();
		setRunnerClip (clipRun, runClipSpeed);
		runState = RunState.RUN;
	}

	/// <summary>
	/// With maxFailCount 3: no losses give 3 stars, one loss 2, two losses 1, and three 0.
	/// </summary>
	protected override int currStars() {
		int livesLeft = maxFailCount - failCount;
		if (livesLeft == maxFailCount) {
			return 3;
		}
		if (livesLeft == maxFailCount-1) {
			return 2;
		}
		if (livesLeft > 0) {
			return 1;
		}
		return 0;
	}

	void initButton() {
		Menu.attachTapAction(gameObject,buttonJumpName,() => {
			onJump();
		});
		Menu.attachTapAction(gameObject,buttonDownName,() => {
			onDown();
		});
	}

	/// <summary>
	/// Jumps and ducks are accepted only while running, so a new move cannot cut into the current
	/// one.
	/// </summary>
	void onJump() {
		if (started && runState == RunState.RUN) {
			runState = RunState.JUMP;
			setRunnerClip(clipJump,1);
			playAudio(audioJump);
		}
	}

	void onDown() {
		if (started && runState == RunState.RUN) {
			runState = RunState.DOWN;
			setRunnerClip(clipDown,1);
			playAudio(audioDown);
		}
	}

	/// <summary>
	/// A bump is ignored when no obstacle or bonus with that tag is active.
	/// </summary>
	void onBump(string bumperTag) {
		Debug.Log("bump tag=" + bumperTag);
		if (obstacle != null && bumperTag == "OBSTACLE") {
			onBumpObstacle();
		}
		if (bonus != null && bumperTag == "BONUS") {
			onBumpBonus();
		}
	}

	void onBumpObstacle() {
		Debug.Log("bump obstacle");
		float dt = Time.time - lastBumpTime;
		// Counts a hit once: the time check skips a second bump in the same frame, and disabling
		// the obstacle's colliders stops further contacts from it. Reaching maxFailCount only
		// flags the failure.
		if (started && !doGameFail && dt > Time.deltaTime) {
			lastBumpTime = Time.time;
			failCount += 1;
			setCollider(obstacle,false);
			doProgressFail = true;
			if (failCount >= maxFailCount) {
				doGameFail = true;
			}
		}
	}
	void onBumpBonus() {
		float dt = Time.time - lastBumpTime;
		if (started && !doGameFail && dt > Time.deltaTime) {
			lastBumpTime = Time.time;
			// A bonus gives back one life without going below zero failures; it is hidden at once
			// and the next one is scheduled.
			failCount = Mathf.Max(0,failCount - 1);
			setCollider(bonus,false);
			doProgressFail = true;
			bonus.SetActive(false);
			bonus = null;
			nextBonusTime = getNextBonusTime();
			playAudio(audioBonus);
		}

	}

	/// <summary>
	/// Adds the clip to the runner's Animation on first use, then rewinds and plays it at the given
	/// speed; a speed of 0 holds the first frame.
	/// </summary>
	void setRunnerClip(AnimationClip clip,float speed) {
		Animation anim = runner.GetAnimation ();
		if (anim.GetClip (clip.name) == null) {
			anim.AddClip(clip,clip.name);
		}
		anim.clip = clip;
		AnimationState clipState = anim[clip.name];
		clipState.speed = speed;
		clipState.time = 0;
		anim.Play ();
	}

	/// <summary>
	/// Recurses through all children so a compound object is switched as a whole.
	/// </summary>
	void setCollider(GameObject obj,bool enabled) {
		if (obj.GetComponent<Collider>() != null) {
			obj.GetComponent<Collider>().enabled = enabled;
		}
		if (obj.transform.childCount > 0) {
			for (int i = 0; i < obj.transform.childCount; i++) {
				setCollider(obj.transform.GetChild(i).gameObject,enabled);
			}
		}
	}

	#region DAMAGE

	ObjectBlink runnerBlink;

	/// <summary>
	/// Configures the blink component only once, reusing one already present, and restarts it on
	/// every hit.
	/// </summary>
	void blinkRunner() {
		if (runnerBlink == null) {
			Debug.Log(damageTime);
			runnerBlink = runner.gameObject.GetComponent<ObjectBlink>();
			if (runnerBlink == null) {
				runnerBlink = runner.gameObject.AddComponent<ObjectBlink>();
			}
			runnerBlink.blinkTime = damageTime;
			runnerBlink.blinkCount = 3;
			runnerBlink.alphaMin = 0.5f;
			runnerBlink.ignoreTap = true;
		}
		if (runnerBlink != null) {
			runnerBlink.StartBlink();
		}
	}

	/// <summary>
	/// The damage indicator grows to full scale over the first quarter of damageTime, then
	/// closeDamage shrinks it to zero over the remaining three quarters.
	/// </summary>
	void outDamage() {
		blinkRunner();
		playAudio (audioDamage);
		if (objDamage != null) {
			iTween.ScaleTo(objDamage,iTween.Hash(
				"scale",objDamageScale,"time",damageTime / 4,"easetype","linear",
				"oncompletetarget",gameObject,"oncomplete","closeDamage"))
				;
		}
		SendMessage (onDamageMessage);
	}
	void closeDamage() {
		iTween.ScaleTo(objDamage,iTween.Hash(
			"scale",Vector3.zero,"time",damageTime * 3 / 4,"easetype","linear"))
				;
	}

	#endregion

	#region OBSTACLE

	/// <summary>
	/// Picks a random duration in a window a quarter of the range wide, which slides from the top
	/// of the range toward the bottom as rate goes from 0 to 1. For 3 to 5 s: rate 0 gives 4.5 to
	/// 5, and rate 1 gives 3 to 3.5.
	/// </summary>
	float getRated(float tFrom,float tTo,float rate) {
		float d = tTo - tFrom;
		float dr = 0.25f * d;
		float pTo = tTo - dr;
		float pFrom = tFrom - tTo + dr;
		float pRate = (pFrom * rate) + pTo;
		float pRateTo = pRate + dr;
		return UnityEngine.Random.Range (pRate, pRateTo);
	}

	/// <summary>
	/// The rate is the elapsed fraction of runTime, so obstacles speed up over the run; past
	/// runTime the window slides below minObstacleTime, since rate 1.2 on 3 to 5 s starts it at
	/// 2.7.
	/// </summary>
	float getObstacleTime() {
		float dt = Time.time - startTime;
		float tr = dt / runTime;
		return getRated(minObstacleTime,maxObstacleTime,tr);
	}

	/// <summary>
	/// Once the current obstacle's animation ends, it is hidden and the next is scheduled after a
	/// random delay between the two delay settings. A new obstacle's animation speed is set so its
	/// clip lasts t seconds: a 2 s clip with t of 4 s gives speed 0.5.
	/// </summary>
	void updateObstacle() {
		if (nextObstacleTime < 0) {
			nextObstacleTime = Time.time + maxObstacleDelay;
		}
		if (obstacle != null) {
			if (!obstacle.GetComponent<Animation>().isPlaying) {
				nextObstacleTime = Time.time + UnityEngine.Random.Range (minObstacleDelay, maxObstacleDelay);
				obstacle.SetActive (false);
				obstacle = null;
				startObstacleTime = -1;
			}
		} else if (Time.time >= nextObstacleTime) {
			startObstacleTime = Time.time;
			obstacle = obstacles [obstacleRnd.GetRandom()];
			obstacle.SetActive (true);
			setCollider (obstacle, true);
			float t = getObstacleTime ();
			Animation anim = obstacle.GetComponent<Animation> ();
			ObjBase.SetAnimationSpeed(anim,anim.clip.length / t);
			anim.Play ();
		}
	}
	#endregion

	#region BONUS

	float getNextBonusTime() {
		return Time.time + UnityEngine.Random.Range(minBonusDelay,maxBonusDelay);
	}
	bool availableBonus() {
		if (bonus != null) {
			return false;
		}
		if (Time.time < nextBonusTime) {
			return false;
		}
		// Keeps bonuses from overlapping obstacles: none may start within half a bonus duration
		// before the next obstacle or after the current one started. getBonusTime draws a new
		// random value on every call.
		if (obstacle == null && nextObstacleTime - Time.time < getBonusTime() / 2) {
			return false;
		}
		if (obstacle != null && Time.time - startObstacleTime < getBonusTime() / 2) {
			return false;
		}
		return true;
	}
	float getBonusTime() {
		return getObstacleTime();
	}
	void updateBonus() {
		if (nextBonusTime < 0) {
			nextBonusTime = getNextBonusTime();
		}
		if (bonus != null) {
			if (!bonus.GetComponent<Animation>().isPlaying) {
				nextBonusTime = getNextBonusTime();
				bonus.SetActive(false);
				bonus = null;
			}
		} else if (availableBonus()) {
			Debug.Log("start bonus");
			bonus = bonuses[bonusRnd.GetRandom()];
			bonus.SetActive(true);
			setCollider(bonus,true);
			float t = getBonusTime();
			Animation anim = bonus.GetComponent<Animation> ();
			ObjBase.SetAnimationSpeed(anim,anim.clip.length / t);
			anim.Play ();
		}
	}
	#endregion

	/// <summary>
	/// Counts in hundredths of a second: runTime 15 gives a maximum of 1500, and 3.456 s elapsed
	/// shows 346. It shows 0 while startTime is negative.
	/// </summary>
	void updateProgressBar() {
		if (progressBar == null) {
			progressBar = findWithNameDeep (progressBarName).GetComponent<ProgressBarSlider>();
			progressBar.Init ((int)Mathf.Round (runTime * 100), 0);
		}
		int sTime = 0;
		if (startTime >= 0) {
			sTime = (int)Mathf.Round((Time.time - startTime) * 100);
		}
		progressBar.SetCount (sTime);
	}

	/// <summary>
	/// Damage effects play only when failCount has risen since the last update, so a bonus refund
	/// just refreshes the displays.
	/// </summary>
	void updateProgressFail() {
		doProgressFail = false;
		if (lastFailCount < failCount) {
			outDamage();
		}
		int livesLeft = Mathf.Max(0,maxFailCount - failCount);
		progressFail.SetCount(livesLeft);

		interFace.SetProgressCircle (livesLeft);

		lastFailCount = failCount;
	}

	/// <summary>
	/// Resetting nextRunAudioTime lets run sounds resume immediately after a jump or duck ends.
	/// </summary>
	protected override void Update_This_Always() {
		if (runner != null && runState != RunState.RUN) {
			if (!runner.GetAnimation().isPlaying) {
				runState = RunState.RUN;
				setRunnerClip (clipRun, runClipSpeed);
				nextRunAudioTime = -1;
			}
		}
	}

	float nextRunAudioTime = -1;

	protected override void Update_This () {

		// Run sounds play only while running and when the audio source is idle; the next one waits
		// for the clip's length plus a random gap of 0.5 to 2 s.
		if (runState == RunState.RUN && audioRun != null && audioRun.Length > 0 && Time.time >= nextRunAudioTime) {
			if (GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying) {
				AudioClip ac = audioRun[ UnityEngine.Random.Range(0,audioRun.Length) ];
				playAudio (ac);
				nextRunAudioTime = Time.time + ac.length + UnityEngine.Random.Range(0.5f,2f);
			}
		}

		if (doProgressFail) {
			updateProgressFail();
		}
		// A pending failure is handled before any other part of the run is updated.
		if (doGameFail) {
			doGameFail = false;
			GameFail();
		} else if (started) {
			updateObstacle ();

			updateBonus ();

			updateProgressBar();

			// When runTime has passed, the runner is frozen on the first frame of the duck clip
			// and put to sleep, the obstacle is hidden, and the win is reported with stars and
			// mistakes.
			if (Time.time - startTime > runTime) {
				setRunnerClip(clipDown,0);
				runner.Sleep();
				if (obstacle != null) {
					obstacle.SetActive(false);
				}

				GameWin(currStars(),"mistakes",failCount);
			}
		}
	}

	/// <summary>
	/// Keyboard up and down map to jump and duck.
	/// </summary>
	protected override void onKeyboardUp ()
	{
		onJump ();
	}
	protected override void onKeyboardDown ()
	{
		onDown ();
	}
}
