/*
 * Shows a finished quest's title with its earned stars filled in. One second after Go, it voices
 * completion, the quest title, a result line and the star count. Init stores the quest and
 * callbacks and draws; the next action makes its callback the close callback before closing.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class MenuQuestComplete : Menu
{
		private RecordQuest quest;
		private System.Action onNextAction;
		private AudioSource voiceSource;

		public AudioClip voiceComplete;
		public AudioClip[] voiceTitles;
		public AudioClip voiceResult;
		public AudioClip[] voiceStars;

		override protected void init ()
		{
				// The voice source is looked up once here and reused by the coroutine.
				voiceSource = findWithNameDeep ("voiceSource").GetComponent<AudioSource>();
		}

		public void Init (RecordQuest quest, System.Action onCloseAction, System.Action onNextAction)
		{
				this.quest = quest;
				this.onKillAction = onCloseAction;
				this.onNextAction = onNextAction;
				Redraw ();
		}

		override protected void Go ()
		{
				if (quest != null) {
						StartCoroutine (PlayAudioSet (1f));
				}
		}

		IEnumerator PlayAudioSet (float delay)
		{
				yield return new WaitForSeconds (delay);

				int n = LEVELS.GetQuestIndex (quest.id);
				AudioClip voiceTitle = voiceTitles [n];

				int stars = ACCOUNT.GetQuestStars (quest);
				// Stars must be 1 to 3 here: 2 stars picks voiceStars[1], while 0 would index -1.
				AudioClip voiceStar = voiceStars [stars - 1];

				PlayAudioSet (voiceSource, new AudioClip[] {
						voiceComplete, voiceTitle, voiceResult, voiceStar
				});
		}

	
		override protected void onNext ()
		{
				this.onKillAction = onNextAction;
				Close ();
		}

		private void Redraw ()
		{
				ObjectText titleText = ObjBase.findWithNameDeep (gameObject, "txt-quest").GetComponent<ObjectText> ();
				titleText.setText (quest.txt_title);
				titleText.redraw ();

				int stars = ACCOUNT.GetQuestStars (quest.id);
				// Example: 2 stars fills star-1 and star-2 and empties star-3.
				for (int i = 1; i <= 3; i++) {
						GameObject go = findWithNameDeep ("star-" + i.ToString ());
						SpriteTextureMap2D starSprite = go.GetComponent<SpriteTextureMap2D> ();
						if (i > stars) {
								starSprite.setPictureName ("star-empty.png");
						} else {
								starSprite.setPictureName ("star-full.png");
						}
				}
		}
}
