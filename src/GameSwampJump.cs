/*
 * Runs a jumping game on a grid of rows, itemsField, that scrolls down instead of moving the
 * jumper up. Each of waysCount paths drifts one column per row; path cells get an item, and other
 * cells get an empty prototype or nothing. A jump moves the jumper one column sideways while the
 * rows slide down, and on completion the bottom row is replaced by a new top row. Landing on a
 * cell without the ITEM tag counts a failure and moves the jumper to the nearest item ahead.
 */
using UnityEngine;
using System.Collections;

public class GameSwampJump : Game {

	public int gameStepsMax = 100;

	public int waysCount = 2;

	public string jumperName = "JUMPER";
	public bool jumperLeftRight = true;
	public AnimationClip clipIdle;
	public AnimationClip clipJump;
	public float jumpTime = .5f;
	public Vector2 itemsDist = new Vector2(300, 150);

	public GameObject[] itemsProtos;
	/// <summary>
	/// Each entry is the min step, weight and max step for the prototype at the same index; a
	/// negative max step means no upper limit.
	/// </summary>
	public Vector3[] itemsProperties;

	public GameObject[] emptyProtos;
	public Vector3[] emptyProperties;

	public string finishObjectName = "FINISH";
	public float finishObjectDist = 500;

	public AudioClip audioDamage;
	public int failCountMax = 3;

	Animation jumper;
	bool jumperFlipped;

	GameObject[][] itemsField;
	GameObject finishObject;
	GameObject buttonLeft;
	GameObject buttonRight;

	/// <summary>
	/// Current column of each path, all starting at the middle column.
	/// </summary>
	int[] indexWay;
	int finishSteps = -1;
	int failCount;
	int gameSteps;
	/// <summary>
	/// Column and row of the jumper's cell in itemsField; the row stays fixed because the field
	/// scrolls.
	/// </summary>
	Vector2 indexJumper = Vector2.zero;

	int NX, NY;

	JumperState jumperState;

	ProgressBar progressBar;
	ProgressBar progressFail;

	protected override void Init () {

		jumperFlipped = !jumperLeftRight;
		indexWay = new int[waysCount];

		GameObject jumperObject = findWithNameDeep(jumperName);
		jumper = jumperObject.GetComponent<Animation>();
		if (jumper == null) jumper =  jumperObject.AddComponent<Animation>();
		SetAnimation(jumper, clipIdle);
		jumper.Play();

		jumperState = JumperState.IDLE;

		finishObject = findWithNameDeep(finishObjectName);
		// e.g. 500 / 150 rounds to 3, so the finish object starts scrolling in for the last 3
		// steps.
		finishSteps = Mathf.RoundToInt(finishObjectDist / itemsDist.y);

		buttonLeft = Menu.AttachTouchAction(gameObject, "button-left", onJumpLeft)[0];
		buttonRight = Menu.AttachTouchAction(gameObject, "button-right", onJumpRight)[0];

		initItemsField();

		progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(gameStepsMax, 0);
		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(failCountMax, failCountMax);
	
		if (gameTime() < 0) {
			interFace.InitStars(failCountMax, 2, 1);
			interFace.SetProgressCircle(failCountMax, failCountMax);
		}
	}

	float gameTime () {
		if (currLevel.timeCooper > 0) return currLevel.timeCooper;
		return -1;
	}

	protected override int currStars () {

		if (gameTime() > 0) return base.currStars();

		if (failCount <= 0) return 3;
		if (failCount <= 1) return 2;
		if (failCount < failCountMax) return 1;

		return 0;
	}

	int nextIndex (int index) {

		// Rounding a value in [0, 1] gives 0 or 1, so sign is +1 or -1.
		int sign = 1 - 2 * Mathf.RoundToInt(Random.Range(0, 1f));

		int next_index = index + sign;
		// A step off either edge turns back: with NX 7, column 6 and sign +1 give 5.
		if (next_index < 0 || next_index > NX-1) next_index = index - sign;

		return next_index;
	}

	bool isOnWay (int ix) {
		foreach (int wi in indexWay) {
			if (wi == ix) return true;
		}
		return false;
	}

	GameObject[] getItemsLine (int steps, int iy) {

		GameObject[] ret = new GameObject[NX];
		// Rows are placed relative to the jumper's row, which has offset 0; e.g. NY 10 puts the
		// jumper in row 3.
		int rowOffset = iy - Mathf.FloorToInt(NY/2f-2);
		if (steps <= gameStepsMax) {
			for (int ix = 0; ix < NX; ix ++) {
				GameObject it = null;
				if (isOnWay(ix)) {
					it = getItemRandom(steps);
				} else {
					it = getEmptyRandom(steps);
				}
				if (it != null) {
					// Columns are half an x spacing apart around the centre: with NX 7, column 0
					// sits at -1.5 itemsDist.x.
					float x = (ix-NX/2)*itemsDist.x/2;
					float y = jumper.transform.position.y + rowOffset * itemsDist.y;
					float z = jumper.transform.position.z + 10;
					it.transform.position = new Vector3(x, y, z);
					ret[ix] = it;

					it.transform.parent = transform;
				}
			}
		}
		return ret;
	}

	void nextIndexWay () {
		for (int i = 0; i < indexWay.Length; i++) {
			indexWay[i] = nextIndex(indexWay[i]);
		}
	}

	void initItemsField () {

		float wx = TouchObject.screenToWorldY(Screen.width);
		float wy = TouchObject.screenToWorldY(Screen.height);

		NY = Mathf.CeilToInt(wy/itemsDist.y) + 2;
		// NX is always odd, so there is a centre column; a width of 1000 with spacing 300 gives 7.
		NX = Mathf.FloorToInt(wx/itemsDist.x) * 2 + 1;
		itemsField = new GameObject[NY][];

		for (int i=0; i<indexWay.Length; i++) {
			indexWay[i] = NX/2;
		}

		for (int iy = 0; iy < NY; iy ++) {
			
			int rowOffset = iy - Mathf.FloorToInt(NY/2f-2);
			// Rows below the jumper are left null, and path moves start from the jumper's row
			// upward.
			if (rowOffset >= 0) {
				if (rowOffset == 0) {
					indexJumper = new Vector2(NX/2, iy);
				}
				itemsField[iy] = getItemsLine(rowOffset, iy);
				nextIndexWay();
			}
		}
	}

	int getRandomIndex (Vector3[] properties, int steps) {
		return getRandomIndex(properties, steps, false);
	}

	int getRandomIndex (Vector3[] properties, int steps, bool null_available) {

		if (properties == null) return -1;

		ArrayList indexes = new ArrayList();
		ArrayList koeffs = new ArrayList();
		int ret = 0;

		float koeff_sum = 0;

		// With null_available, a no-object choice with weight 1 is added and is the default
		// result.
		if (null_available) {
			indexes.Add(-1);
			koeffs.Add(1f);
			koeff_sum = 1;
			ret = -1;
		}

		for (int i=0; i<properties.Length; i++) {
			if (steps >= properties[i].x) {
				if (steps <= properties[i].z || properties[i].z < 0) {
					indexes.Add(i);
					koeffs.Add(properties[i].y);
					koeff_sum += properties[i].y;
				}
			}
		}

		// Weights become running totals in [0, 1]: weights 1, 2, 1 give 0.25, 0.75, 1.
		for (int i = 0; i < koeffs.Count; i++) {
			koeffs[i] = (float)koeffs[i] / koeff_sum;
			if (i > 0) koeffs[i] = (float)koeffs[i] + (float)koeffs[i-1];
		}

		float rnd_koeff = Random.Range(0, 1f);

		for (int i = 0; i < koeffs.Count; i++) {
			float a = 0;
			if (i > 0) a = (float)koeffs[i-1];
			float b = (float)koeffs[i];
			// The loop does not stop at a match, so a value on a boundary picks the later entry.
			if (rnd_koeff >= a && rnd_koeff <= b) {
				ret = (int)indexes[i];
			}
		}
		
		return ret;
	}

	GameObject getItemRandom (int steps) {

		int index = getRandomIndex(itemsProperties, steps);

		GameObject item =  Instantiate(itemsProtos[index], itemsProtos[index].transform.position, itemsProtos[index].transform.rotation) as GameObject;
		item.SetActive(true);
		item.name = itemsProtos[index].name + "-" + Random.Range(0, 100);
		
		return item;
	}

	GameObject getEmptyRandom (int steps) {

		int index = getRandomIndex(emptyProperties, steps, true);

		if (index < 0) return null;
		
		GameObject water =  Instantiate(emptyProtos[index], emptyProtos[index].transform.position, emptyProtos[index].transform.rotation) as GameObject;
		water.SetActive(true);
		water.name = emptyProtos[index].name + "-" + Random.Range(0, 100);
		
		return water;
	}

	void onJumpLeft () {
		onJump(-1);
	}
	
	void onJumpRight () {
		onJump(+1);
	}

	void onJump (int dn) {
		// Input is ignored mid-jump, so gameSteps rises once per finished jump.
		if (jumperState == JumperState.IDLE) {
			gameSteps ++;
			progressBar.SetCount(gameSteps);
			jumpTo(dn, 1, "onJumpComplete");
		}
	}

	void jumpTo (int dn, int dy, string strAction) {
		if (started) {

			indexJumper.x += dn;
			jumperState = JumperState.JUMP;
			buttonLeft.GetComponent<Collider>().enabled = false;
			buttonRight.GetComponent<Collider>().enabled = false;
			
			// Flips the sprite when the jump goes against the way it faces.
			if ((!jumperFlipped && dn < 0) || (jumperFlipped && dn > 0)) {
				jumperFlipped = !jumperFlipped;
				flip(jumper.gameObject);
			}
			
			SetAnimation(jumper, clipJump);
			// Speed is set so the jump clip plays exactly once over jumpTime.
			SetAnimationSpeed(jumper, clipJump.length/jumpTime);
			jumper.Play();
			Vector3 pt = jumper.transform.position + Vector3.right * itemsDist.x * dn/2;
			
			iTween.MoveTo(jumper.gameObject, iTween.Hash("position", pt, "time", jumpTime, "islocal", true, 
			                                           "easetype", "linear",
			                                           "oncompletetarget", gameObject, "oncompleteparams", dy, "oncomplete", strAction));
			
			if (dy > 0) {
				// Every cell slides down dy rows over the same time, so the jumper seems to move
				// forward.
				for (int iy = 0; iy < itemsField.Length; iy ++) {
					if (itemsField[iy] != null) {
						for (int ix = 0; ix < itemsField[iy].Length; ix ++) {
							if (itemsField[iy][ix] != null) {
								GameObject itemObject = itemsField[iy][ix];
								Vector3 pt2 = itemObject.transform.position + Vector3.down * itemsDist.y * dy;
								iTween.MoveTo(itemObject, iTween.Hash("position", pt2, "time", jumpTime, "islocal", true, 
								                                             "easetype", "linear"));
							}
						}
					}
				}
			}
			
			if (finishObject != null) {
				// The finish object moves with the rows only during the last finishSteps steps, so
				// it arrives as the field runs out.
				if (gameStepsMax - gameSteps <= finishSteps) {
					Vector3 pt2 = finishObject.transform.position + Vector3.down * itemsDist.y * dy;
					iTween.MoveTo(finishObject, iTween.Hash("position", pt2, "time", jumpTime, "islocal", true, 
					                                          "easetype", "linear"));
				}
			}
			
		}
	}

	void onJumpComplete (int dy) {
		onJumpStop(dy);
		checkJumperPlace();
		if (started && gameSteps >= gameStepsMax) {
			// Clearing started stops a second win and blocks further jumps and failure checks.
			started = false;
			if (gameTime() < 0) {
				GameWin(currStars(), "mistakes", failCount);
			} else {
				GameWin();
			}
		}
	}

	void onJumpStop (int dy) {
		// For each row scrolled, the bottom row is deleted, the rest shift down one index and a
		// new top row is built. Its step count is its distance ahead of the jumper, e.g. gameSteps
		// 5, NY 10 and jumper row 3 give 11.
		for (int d = 0; d < dy; d++) {
			if (itemsField[0] != null) {
				for (int ix = 0; ix < itemsField[0].Length; ix ++) {
					if (itemsField[0][ix] != null) {
						ObjBase.Delete(itemsField[0][ix]);
					}
				}
			}
			
			for (int iy = 1; iy < itemsField.Length; iy ++) {
				itemsField[iy-1] = itemsField[iy];
			}
			
			itemsField[NY-1] = getItemsLine(gameSteps + NY - dy + d - (int)indexJumper.y, NY - dy + d);
			nextIndexWay();
		}

		buttonLeft.GetComponent<Collider>().enabled = true;
		buttonRight.GetComponent<Collider>().enabled = true;
		
		SetAnimation(jumper, clipIdle);
		SetAnimationSpeed(jumper, 1);
		jumper.Play();
		
		jumperState = JumperState.IDLE;
	}

	GameObject getItem (int ix, int iy) {
		if (ix >= 0 && ix < NX && itemsField[iy] != null) {
			return itemsField[iy][ix];
		}
		return null;
	}

	Vector2 getNearestItem (int nx, int ny) {

		if (itemsField[ny] != null) {
			// Searches outward from column nx, right before left at each distance, then recurses
			// to the next row up; if nothing is found the result is Vector2.zero.
			for (int offset = 0; offset < NX; offset++) {
				int ixRight = nx + offset;
				int ixLeft = nx - offset;
				if (ixRight >= 0 && ixRight < NX && itemsField[ny][ixRight] != null) {
					if (itemsField[ny][ixRight].tag == "ITEM") return new Vector2(ixRight, ny);
				}
				if (ixLeft >= 0 && ixLeft < NX && itemsField[ny][ixLeft] != null) {
					if (itemsField[ny][ixLeft].tag == "ITEM") return new Vector2(ixLeft, ny);
				}
			}
		}

		if (ny < NY-1) 
			return getNearestItem(nx, ny+1);
	
		return Vector2.zero;
	}

	void checkJumperPlace () {

		if (jumperState == JumperState.IDLE && started) {

			int ix = (int)indexJumper.x;
			int iy = (int)indexJumper.y;
			GameObject itemObject = getItem(ix, iy);
			// An ITEM cell is safe. Activating it makes the item play out, destroy itself and call
			// back here. A destroyed object compares equal to null, so a jumper still standing on
			// it then takes a failure.
			if (itemObject != null && itemObject.tag == "ITEM") {
				GameSwampJump_Item item = itemObject.GetComponent<GameSwampJump_Item>();
				if (item == null) {
					item = itemObject.AddComponent<GameSwampJump_Item>();
				}
				if (!item.IsActivated()) {
					item.Activate(checkJumperPlace);
				}
			} else {
				if (gameSteps < gameStepsMax) {
					failCount++;
					
					if (gameTime() < 0) interFace.SetProgressCircle(failCountMax - failCount);
					progressFail.SetCount(failCountMax - failCount);
					
					playAudio(audioDamage);
					// Relocates to the nearest item from the next row on; onJumpStop is the
					// callback, so this landing is not checked again.
					Vector2 posNearest = getNearestItem((int)indexJumper.x, (int)indexJumper.y + 1);
					Vector2 posDist = posNearest - indexJumper;
					jumpTo((int)posDist.x, (int)posDist.y, "onJumpStop");
					
					if (failCount >= failCountMax) {
						started = false;
						GameFail();
					}
				}
			}
		}
	}

	protected override void onKeyboardLeft () {
		// Keyboard jumps follow the same rule as the buttons, whose colliders are off mid-jump.
		if (buttonLeft.GetComponent<Collider>().enabled) onJumpLeft();
	}

	protected override void onKeyboardRight () {
		if (buttonRight.GetComponent<Collider>().enabled) onJumpRight();
	}

	enum JumperState {
		NONE = 0,
		IDLE = 1,
		JUMP = 2,
		DAMAGE = 3,
		DIE = 4
	}
}
