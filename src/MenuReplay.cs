/*
 * End-of-level menu with three stars and replay and next buttons. Init stores both callbacks,
 * paints the stars and lays out the buttons. Each button makes its callback the close callback, if
 * one was given, then closes.
 */
using UnityEngine;


public class MenuReplay : Menu
{
		System.Action actionReplay;
		System.Action actionNext;

		override protected void init ()
		{
				Debug.Log (this.name);
		}

		public void Init (int stars, System.Action actionReplay, System.Action actionNext)
		{
				this.actionReplay = actionReplay;
				this.actionNext = actionNext;
				setStars (stars);
				setButtons ();
		}

		GameObject buttonReplay;
		GameObject buttonNext;

		private void setButtons ()
		{
				if (buttonReplay == null) {
						buttonReplay = findWithNameDeep ("button-replay");
				}
				if (buttonNext == null) {
						buttonNext = findWithNameDeep ("button-next");
				}

				// Without a replay callback, the replay button hides and next is centred: adding x
				// times left moves x to 0, so 2 becomes 0. Otherwise next sits at the replay
				// button's x mirrored, so -2 gives 2.
				if (actionReplay == null) {
						buttonReplay.SetActive (false);
						buttonNext.transform.position += (buttonNext.transform.position.x * Vector3.left);
				} else {
						buttonReplay.SetActive (true);

						Vector3 mirroredPos = buttonReplay.transform.position;
						mirroredPos.x = -mirroredPos.x;
						buttonNext.transform.position = mirroredPos;
				}
		}

		private void setStars (int stars)
		{
				for (int i = 0; i < 3; i++) {
						GameObject starObj = findWithNameDeep ("star-" + (i + 1).ToString ());
						if (starObj != null) {
								SpriteTextureMap2D starSprite = starObj.GetComponent<SpriteTextureMap2D> ();
								if (starSprite != null) {
										string pictureName = "star-full.png";
										// Star i+1 is full when stars reach it; stars 0 leaves all
										// three empty.
										if ((i + 1) > stars) {
												pictureName = "star-empty.png"; 
										}
										starSprite.setPictureName (pictureName);
								}
						}
				}
		}

		override protected void onReplay ()
		{
				if (actionReplay != null) {
						this.onKillAction = actionReplay;
				}
				Close ();
		}

		override protected void onNext ()
		{
				if (actionNext != null) {
						this.onKillAction = actionNext;
				}
				Close ();
		}
}
