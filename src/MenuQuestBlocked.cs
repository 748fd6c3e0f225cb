/*
 * Shows a locked quest: the previous quest's title, the stars it requires, and a countdown to the
 * quest's opening time. The menu closes itself once that countdown reaches zero. Init stores the
 * quest and two callbacks and draws once. Update_This refreshes the timer about once a second, and
 * Go starts a voice sequence one second later. Closing through the buy button hands Close the buy
 * callback in place of the close callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuQuestBlocked : Menu
{
		public AudioClip voiceIntro;
		public AudioClip voiceOrWait;
		public AudioClip voiceOrComplete;
		public AudioClip[] voiceTitles;
		public AudioClip voiceResult;
		public AudioClip[] voiceStars;
		public AudioClip 	voiceBuy;

		private RecordQuest quest;
		private ObjectText txtTime;
		/// <summary>
		/// Opening moment in file-time ticks of 100 ns, as ACCOUNT returns it; redrawTime compares
		/// it with UtcNow in the same units.
		/// </summary>
		private long timeRequiredUtc;
		private System.Action onBuyAction;
		private AudioSource voiceSource;
	
		override protected void init ()
		{ 
				Menu.attachTapAction (gameObject, "button-buy", onBuy);
		}
	
		public void Init (RecordQuest quest, System.Action onCloseAction, System.Action onBuyAction)
		{ 
				this.quest = quest;
				this.onBuyAction = onBuyAction;
				this.onKillAction = onCloseAction;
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

				// The title clip is chosen by the previous quest's index. The star clip is chosen
				// by required stars minus one, so 1 to 3 stars map to voiceStars[0] to [2].
				RecordQuest prevQuest = LEVELS.GetQuestPrevious (quest.id);
				int n = LEVELS.GetQuestIndex (prevQuest.id);

				AudioClip vTitle = voiceTitles [n];
				int stars = quest.required_prev_stars;
				AudioClip vStar = voiceStars [stars - 1];

				voiceSource = findWithNameDeep ("voiceSource").GetComponent<AudioSource>();

				PlayAudioSet (voiceSource, new AudioClip[] {
						voiceIntro, voiceOrWait, voiceOrComplete, vTitle, voiceResult, vStar, voiceBuy
				});
		}

		private void Redraw ()
		{
				// A null quest falls back to the last quest LEVELS returns.
				if (quest == null) {
						RecordQuest[] quests = LEVELS.GetQuests ();
						quest = quests [quests.Length - 1];
				}
				timeRequiredUtc = ACCOUNT.GetQuestOpenTime (quest);
				RecordQuest prevQuest = LEVELS.GetQuestPrevious (quest.id);

				SetText ("txt-title-prev", prevQuest.txt_title.getString ());

				redrawStars (quest.required_prev_stars);
				redrawTime ();
		}

		private void redrawStars (int stars)
		{
				for (int i = 1; i <= 3; i++) {
						GameObject go = findWithNameDeep ("star-" + i.ToString ());
						SpriteTextureMap2D st = go.GetComponent<SpriteTextureMap2D> ();
						if (i <= stars) {
								st.setPictureName ("star-full.png");
						} else {
								st.setPictureName ("star-empty.png");
						}
				}
		}

		private ObjectText getTxtTime ()
		{
				if (txtTime == null) {
						GameObject go = findWithNameDeep ("txt-time");
						txtTime = go.GetComponent<ObjectText> ();
				}
				return txtTime;
		}

		float lastTimeRedrawTime = -1f;

		private void redrawTime ()
		{
				long nowUtc = System.DateTime.UtcNow.ToFileTimeUtc ();
				long timeLeft = timeRequiredUtc - nowUtc;

				// Example: 90 minutes left is 54,000,000,000 ticks. FromFileTimeUtc reads that as
				// a moment that far past the file-time epoch, and its Hour, Minute and Second give
				// 1 : 30 : 00, with minutes and seconds padded to two digits.
				if (timeLeft > 0) {
						System.DateTime dt = System.DateTime.FromFileTimeUtc (timeLeft);
						string min = dt.Minute.ToString ();
						if (dt.Minute < 10) {
								min = "0" + min;
						}
						string sec = dt.Second.ToString ();
						if (dt.Second < 10) {
								sec = "0" + sec;
						}
						string msg = dt.Hour.ToString () + " : " + min + " : " + sec;
						getTxtTime ().setTextAll (msg);
						getTxtTime ().redraw ();

						lastTimeRedrawTime = Time.time;
				} else {
						Close ();
				}
		}

		private void onBuy ()
		{
				// onKillAction held the close callback from Init; replacing it before Close sends
				// the buy callback down the closing path instead.
				this.onKillAction = this.onBuyAction;
				Close ();
		}

		override protected void Update_This ()
		{
				// lastTimeRedrawTime starts at -1, so the first update always redraws.
				if (Time.time - lastTimeRedrawTime > 1f) {
						redrawTime ();
				}
		}
}
