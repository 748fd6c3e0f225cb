/*
 * Moves a player object one dv step left or right when either named button is tapped or an arrow
 * key is pressed, animating it and playing a random sound with each step. goTo rejects a step
 * while another is running or when the target lies outside range, and goToComplete clears the
 * moving flag.
 */
using UnityEngine;

public class GameItemsCatch_Jumper : ObjBase
{
	public AudioClip[] onActionAudios;

	public Vector3 dv = Vector3.right*100;
	public Rect range = new Rect(-512, -384, 1024, 768);
	public float time = 1; // sec

	public string buttonLeft = "button-left";
	public string buttonRight = "button-right";

	Animation anime;
	bool isMoving;
	Randomizer rndAudio;

	public bool toFlip;
	bool flipped;

	void Start()
	{
		// The randomizer is created only when sounds are set, matching the guard in goTo.
		if( onActionAudios != null && onActionAudios.Length > 0 ) rndAudio = new Randomizer( onActionAudios.Length );
		anime = GetComponent<Animation>();
		Menu.attachTapAction(gameObject.transform.root.gameObject, buttonLeft, onLeft);
		Menu.attachTapAction(gameObject.transform.root.gameObject, buttonRight, onRight);
	}

	void goTo(Vector3 pos)
	{
		if( !isMoving ) {
			// A zero width or height switches off the check on that axis. With the default range,
			// a step from x 500 to 600 is rejected.
			if( ((pos.x >= range.xMin && pos.x <= range.xMax) || range.width == 0) && ((pos.y >= range.yMin && pos.y <= range.yMax) || range.height == 0) ) {
				isMoving = true;
				iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true, "time", time, "easetype", "linear", "oncomplete", "goToComplete" ));
				if( anime != null ) {
					// Plays one clip length per move, so a 0.5 s clip over time 1 runs at speed
					// 0.5.
					float animSpeed = anime.clip.length / time;
					SetAnimationSpeed( anime, animSpeed );
					anime.Play();
				}
				if( onActionAudios != null && onActionAudios.Length > 0 ) playAudio( onActionAudios[rndAudio.GetRandom()] );
			}
		}
	}

	void goToComplete()
	{
		isMoving = false;
	}

	void onLeft()
	{
		// Flips once when turning left and flips back when turning right; flipped remembers which
		// way the object faces.
		if(toFlip && !flipped) { flip(); flipped = true; }
		goTo(transform.localPosition - dv);
	}

	void onRight()
	{
		if(toFlip && flipped) { flip(); flipped = false; }
		goTo( transform.localPosition + dv );
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			onLeft();
		}
		
		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			onRight();
		}
	}
}
