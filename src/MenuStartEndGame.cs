/*
 * Start or end screen with a title, result, info text, stars, and a spoken clip loaded from
 * Resources under sounds/. While the clip plays, Go lowers the SoundManager volume to 0.3.
 * Update_This restores it to 1 once this object's AudioSource stops.
 */
using UnityEngine;


public class MenuStartEndGame : Menu
{
		AudioClip audioClip;
		bool audioClipPlaying;
		GameObject buttonReplay;

		override protected void init ()
		{
				Debug.Log (this.name);
		}

	
		public void Init (string title, string txtResult, string text, string audioName, int stars)
		{
				// A null title leaves the title text as it is.
				if (title != null) {
						SetText ("txt-title", PUBLIC.formatString (title, 25));
				}
				SetText ("txt-info", PUBLIC.formatString (text, 28));
				SetText ("txt-result", txtResult);
				// A name with no matching resource yields null; Go then plays nothing and leaves
				// the volume alone.
				audioClip = Resources.Load ("sounds/" + audioName) as AudioClip;

				if (buttonReplay == null) {
						buttonReplay = findWithNameDeep ("button-replay");
				}
				if (buttonReplay != null) {
						// Three or more stars hide the replay button.
						if (stars >= 3) {
								buttonReplay.SetActive (false);
						} else {
								buttonReplay.SetActive (true);
						}
				}
				setStars (stars);
		}

		private void setStars (int stars)
		{
				for (int i = 0; i < 3; i++) {
						GameObject starObj = findWithNameDeep ("star-" + (i + 1).ToString ());
						if (starObj != null) {
								SpriteTextureMap2D starSprite = starObj.GetComponent<SpriteTextureMap2D> ();
								if (starSprite != null) {
										string pictureName = "star-full.png";
										if ((i + 1) > stars) {
												pictureName = "star-empty.png"; 
										}
										starSprite.setPictureName (pictureName);
								}
						}
				}
		}

		override protected void Go ()
		{
				if (audioClip != null) {
						SoundManager.MANAGER.setVolume (0.3f);
						this.audioClipPlaying = true;
						playAudio (audioClip);
				}
		}

		override protected void Update_This ()
		{
				if (this.audioClipPlaying && audioClip != null && GetComponent<AudioSource> ()!=null && !GetComponent<AudioSource> ().isPlaying) {
						this.audioClipPlaying = false;
						SoundManager.MANAGER.setVolume (1f);
				}
		}
}
