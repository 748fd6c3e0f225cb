/*
 * Runs the hub scene where a character first learns the player's name by voice and then chats, and
 * where quest tiles open levels. Init wires the buttons, the VoiceCatch callbacks and the bump
 * reactions, and initMeeting picks the mode. StartGame then either starts the name meeting or
 * greets the player. From there the VoiceCatch callbacks move speakerState through record, speech
 * and idle, and swap the character's animations. Update_This watches two timers: nextSpeachTime
 * for random idle lines, and timeSubmitWaitTo for the meeting timeout. Listening is paused around
 * every clip the character plays and resumed from that clip's finish callback.
 */
using UnityEngine;

public class GameMain : Game
{
	public string voiceCatcherName;
	public string personBumpName;
	public string itemsContainerName = "ITEMS";

	public AudioClip audioPersHallo;
	public AudioClip audioPersMeeting;
	public AudioClip audioPersYourNameIs;
	public AudioClip audioPersIsCorrect;
	public AudioClip[] audioPersSpeaches;
	public AudioClip audioUserNameDefault;

	public float delayIdleMin = 5.0f;
	public float delayIdleMax = 10.0f;

	/// <summary>
	/// In MEETING the next accepted voice clip becomes the player's name; in TALKING the character
	/// echoes speech and plays idle lines.
	/// </summary>
	enum Mode
	{
		NONE,
		MEETING,
		YOURNAME,
		TALKING,		
	};
	Mode   mode;

	AudioClip audioMyName;
	VoiceCatch voiceCatcher;
	ObjBase voiceCatcherObj;

	public AnimationClip clipPersIdle;
	public AnimationClip clipPersRecord;
	public AnimationClip[] clipPersUserSpeach;
	public AnimationClip[] clipPersSpeach;

	/// <summary>
	/// NONE means the microphone is off, and it blocks idle lines because Update_This requires
	/// IDLE.
	/// </summary>
	enum SpeakerState
	{
		NONE,
		IDLE,
		RECORD,
		SPEACH,		
	};
	SpeakerState speakerState;
	AudioPlayer audioPlayer;
	/// <summary>
	/// Animation set used when the character itself speaks. Idle lines reset it to clipPersSpeach,
	/// and the bump reactions replace it with a one-clip array.
	/// </summary>
	AnimationClip[] clipPersAction;

	GameObject objSubmit;
	GameObject textSubmit;
	ObjectButton buttonMic;

	/// <summary>
	/// Mute state captured at Init, so onClose unmutes only if music was not muted when the scene
	/// opened.
	/// </summary>
	bool   musicMute;

	/// <summary>
	/// Static, so it survives scene reloads. StartGame greets the player when there is no earlier
	/// start or more than 3600 seconds of Time.time have passed since the last one.
	/// </summary>
	static float lastStartTime = -1;

	/// <summary>
	/// Static flag that skips the ad check on the first StartGame of the process.
	/// </summary>
	static protected bool firstStart=true;

	protected override void Init()
	{		
		Debug.Log("------- GameMain.Init");

		clipPersAction=clipPersSpeach;	

		musicMute=SoundManager.MANAGER.isMuted();

		objSubmit=findWithNameDeep("OBJECT-SUBMIT");
		textSubmit=findWithNameDeep("text-submit");

		Menu.attachTapAction(gameObject,"button-other",onOtherApps);

		Menu.attachTapAction(gameObject,"button-rename",onRename);

		GameObject buttonBuy=findWithNameDeep("button-buy");
		// A full account hides the buy button; otherwise a tap closes the scene with the buy
		// message.
		if (ACCOUNT.IsFull())
		{
			buttonBuy.SetActive(false);
		}
		else
		{
			buttonBuy.AddComponent<TouchObject>().onTapActionExtern=onBuy;
		}
		
		GameObject voiceCatcherGO=findWithNameDeep(voiceCatcherName);
		voiceCatcher=voiceCatcherGO.GetComponent<VoiceCatch>();
		// These callbacks arrive in the order recording, speech start, then speech end with the
		// resulting clip.
		voiceCatcher.OnStartRecording=onVoiceRecord;
		voiceCatcher.OnStartSpeachAction=onVoiceStartSpeach;
		voiceCatcher.OnEndSpeachAction=onVoiceEndSpeach;
		voiceCatcherObj=voiceCatcherGO.GetComponent<ObjBase>();

		voiceCatcherObj.playAnimation(clipPersIdle);

		audioPlayer=voiceCatcher.gameObject.AddComponent<AudioPlayer>();

		// GetRandom results index straight into these clip arrays, so each Randomizer is sized to
		// its array.
		rndAudioPersSpeaches=new Randomizer(audioPersSpeaches.Length);		
		rndAudioPersPleasure=new Randomizer(audioPersOnPleasure.Length);	

		buttonMic=findWithNameDeep("button-micro").GetComponent<ObjectButton>();
		buttonMic.onTapActionExtern=onMicrophone;
		// Restores the saved mic state on the button; Go later applies it to the catcher.
		buttonMic.SetState(ACCOUNT.GetMicState());


		GameObject bump=findWithNameDeep(personBumpName);

		// Components already placed in the scene are reused, otherwise added. A slide triggers the
		// pleasure reaction and a tap triggers the attack reaction.
		ObjectOnSlideAction action=bump.GetComponent<ObjectOnSlideAction>();
		if (action==null)
		{
			action=bump.AddComponent<ObjectOnSlideAction>();
		}
		action.onSlideAction=onKroshPleasure;

		
		TouchObject  attack=bump.GetComponent<TouchObject>();
		if (attack==null)
		{
			attack=bump.AddComponent<TouchObject>();
		}
		attack.onTapActionExtern=onKroshAttack;


		// Must follow the objSubmit lookup, because initMeeting fades that object.
		initMeeting();

		initItems();		
	}
	
	private void initMeeting()
	{
		audioMyName=ACCOUNT.GetAudioMyName();		

		// The meeting needs the microphone, so with no stored name and the mic off the scene goes
		// straight to talking.
		if ((audioMyName==null)&&(ACCOUNT.GetMicState()))
		{
			mode=Mode.MEETING;
			objSubmitEnable(true);
		}
		else
		{
			mode=Mode.TALKING;
			objSubmitEnable(false);
		}		
	}

	protected void objSubmitEnable(bool enable)
	{
		objSubmitEnable(enable,0);
	}

	/// <summary>
	/// Enabling gives alpha 0.5 and turns the collider on; disabling makes it fully transparent and
	/// not tappable. With dt above 0 the alpha fades over dt seconds, otherwise it is set at once.
	/// </summary>
	protected void objSubmitEnable(bool enable,float dt)
	{
		objSubmit.GetComponent<Collider>().enabled=enable;

		float alpha=0;
		if (enable)
		{
			alpha=0.5f;
		}

		if (dt>0)
		{
			iTween.FadeTo(objSubmit,alpha,dt);
		}
		else
		{
			ObjBase.SetAlpha(objSubmit,alpha);
		}
	}

	GameMain_Item[] items;	

	private void initItems()
	{
		
		// Sorting by index ties child i to LEVELS.GetQuest(i).
		GameObject[] objItems=PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject,itemsContainerName));

		items=new GameMain_Item[objItems.Length];

		for (int i=0;i<items.Length;i++)
		{
			items[i]=objItems[i].GetComponent<GameMain_Item>();
			if (items[i]==null)
			{
				items[i]=objItems[i].AddComponent<GameMain_Item>();
			}
			items[i].Init(LEVELS.GetQuest(i),onTapItem);
		}		
	}

	public override void Go()
	{
		base.Go();
		SetCatcherState(buttonMic.GetState());
	}

	/// <summary>
	/// Full version: offers the interstitial behind an enter-code menu. When IAB is available and
	/// neither account flag is set: shows the interstitial if one is required. Otherwise: shows
	/// whichever is loaded, interstitial first, then rewarded video.
	/// </summary>
	void CheckChartboostAds()
	{
		if (ACCOUNT.GetVersion()==RecordAccount.Version.FULL)
		{
			if (BANNER.RequiredInterstitial())
			{
				MenuEnterCode.EnterCode(BANNER.ShowInterstitial,null,RecordLocalization.getStringLoc("other-games").getString());
			}
		}
		else if ((IAB.Available())&&(!ACCOUNT.GetXK())&&(!ACCOUNT.IsAdsMode()))
		{
			if (BANNER.RequiredInterstitial())
			{
				BANNER.ShowInterstitial();
			}
		}
		else
		{
			if (BANNER.HasInterstitial())
			{
				BANNER.ShowInterstitial();
			}
			else
			if (BANNER.HasRewardedVideo())
			{
				BANNER.ShowRewardedVideo(null);
			}
		}
	}

	/// <summary>
	/// An available quest becomes current and the scene closes with the menu message. A locked
	/// quest opens the blocked menu only when its previous quest is complete. Unknown ids and other
	/// locked quests do nothing.
	/// </summary>
	void onTapItem(string quest_id)
	{
		RecordQuest quest=LEVELS.GetQuest(quest_id);
		if (quest!=null)
		{
			if (LEVELS.IsQuestAvailable(quest))
			{
				Game.currQuest=quest;
				Close(MESSAGE_INDEX_MENU);
			}
			else
			{
				if (LEVELS.IsPreviousQuestComplete(quest))
				{
					outQuestBlockMenu(quest);
				}
			}			
		}
	}
	
	void outQuestBlockMenu(RecordQuest quest)
	{
		// Listening pauses while the menu is open; the menu gets StartCatching to resume it and
		// onBuy for purchase.
		StopCatching();

		MenuQuestBlocked menu=PUBLIC.OpenMenu("MENU-QUEST-BLOCKED").GetComponent<MenuQuestBlocked>();

		menu.Init(quest,StartCatching,onBuy);
	}

	void onBuy()
	{
		Close(MESSAGE_BUY_MENU);
	}

	void onMicrophone()
	{
		SetCatcherState(buttonMic.GetState());
		
		ACCOUNT.SetMicState(buttonMic.GetState());
		ACCOUNT.Save();
	}

	/// <summary>
	/// Enabling promotes only NONE to IDLE, so a speech or recording in progress keeps its state.
	/// Disabling forces NONE, which stops idle lines.
	/// </summary>
	void SetCatcherState(bool enabled)
	{
		if (enabled)
		{
			voiceCatcher.StartCatching();
			if (speakerState==SpeakerState.NONE)
			{				
				speakerState=SpeakerState.IDLE;
			}
		}
		else
		{
			if (voiceCatcher.IsCatching())
			{
				voiceCatcher.EndCatching();
			}

			speakerState=SpeakerState.NONE;
		}
	}

	void onRename()
	{
		// Clearing the timeout keeps Update_This from substituting the default name before the new
		// meeting speech finishes.
		audioMyName=null;

		timeSubmitWaitTo=-1;

		objSubmitEnable(true,0.5f);
		mode=Mode.MEETING;
		startMeeting();
	}

	protected override void StartGame()
	{		
		base.StartGame();

		if (mode==Mode.MEETING)
		{
			startMeeting();
		}
		else
		{	
			// Both clips go to audioPlayer; listening restarts from the finish callback of the
			// name clip.
			if ((lastStartTime<0)||(Time.time-lastStartTime>3600)) 
			{				
				StopCatching();

				StartSpeach(audioPersHallo,null,0);
				StartSpeach(audioMyName,StartCatching,0);	
			}
			else
			{
				// A restart within the hour skips the greeting and just listens. Every start
				// except the first also checks ads.
				speakerState=SpeakerState.IDLE;

				StartCatching();

				if (!firstStart)
				{
					CheckChartboostAds();
				}
			}
			
			lastStartTime=Time.time;

			// Arms the first idle line.
			nextSpeachTime=getNextSpeachTime();	

			firstStart=false;		
		}
	}

	void startMeeting()
	{
		StopCatching();
		StartSpeach(audioPersMeeting,startMeetingListening,0);
	}

	float timeSubmitWaitTo=-1;

	void startMeetingListening()
	{
		// Opens a 10-second window. If no name has arrived by then and nothing is recording,
		// Update_This feeds in audioUserNameDefault.
		timeSubmitWaitTo=Time.time+10;

		textSubmitGoDown(true);

		StartCatching();
	}

	private void textSubmitGoDown(bool down)
	{
		Vector3 position=textSubmit.transform.position;
		if (down)
		{
			// Down subtracts the text's own y, so y=3 becomes 0 with x and z kept. Up replaces the
			// whole position with (0,500,0). Both moves take 0.5 s.
			position+=Vector3.down*position.y;
		}
		else
		{
			position=Vector3.up*500;
		}

		iTween.MoveTo(textSubmit,position,0.5f);
	}	

	void StartSpeach(AudioClip clip,System.Action onFinishAction,float delayBefore)
	{		
		audioPlayer.playAudio(clip,onFinishAction,delayBefore);
	}

	float nextSpeachTime=-1;

	float getNextSpeachTime()
	{
		// With the defaults this is 5 to 10 seconds from now.
		return Time.time+Random.Range(delayIdleMin,delayIdleMax);
	}

	protected override void Update_This()
	{		
		// Setting nextSpeachTime to -1 makes this fire once. onVoiceEndSpeach or
		// onKroshActionComplete re-arms it.
		if ((speakerState==SpeakerState.IDLE)&&(mode==Mode.TALKING)&&(nextSpeachTime>=0)&&(Time.time>=nextSpeachTime))
		{			
			int n=rndAudioPersSpeaches.GetRandom();

			StopCatching();
		
			clipPersAction=clipPersSpeach;	

			StartSpeach(audioPersSpeaches[n],StartCatching,0);	

			nextSpeachTime=-1;
		}

		// Timeout path: the default clip goes through the same handler as a recorded name.
		if ((mode==Mode.MEETING)&&(timeSubmitWaitTo>0)&&(Time.time>timeSubmitWaitTo)&&(audioMyName==null)&&
			(!voiceCatcher.IsRecording()))
		{
			Debug.Log("Time="+Time.time+" timeSubmitWaitTo="+timeSubmitWaitTo+" audioMyName="+audioMyName);
			onVoiceEndSpeach(audioUserNameDefault);
			timeSubmitWaitTo=-1;
		}
	}

	/// <summary>
	/// Both wrappers do nothing while the mic button is off, so callers need not check it.
	/// </summary>
	void StopCatching()
	{
		if (buttonMic.GetState())
		{
			voiceCatcher.EndCatching();
		}
	}

	void StartCatching()
	{
		if (buttonMic.GetState())
		{
			voiceCatcher.StartCatching();
		}
	}
	
	void onVoiceRecord()
	{
		speakerState=SpeakerState.RECORD;
		voiceCatcherObj.playAnimation(clipPersRecord);
	}

	/// <summary>
	/// After a recording the user-speech animation plays; otherwise the clipPersAction set plays,
	/// unless a speech animation is already running.
	/// </summary>
	void onVoiceStartSpeach(AudioClip clip)
	{
		if (speakerState==SpeakerState.RECORD)
		{
			voiceCatcherObj.playAnimation(ref clipPersUserSpeach);
		}
		else
		if (speakerState!=SpeakerState.SPEACH)
		{
			voiceCatcherObj.playAnimation(ref clipPersAction);
		}

		speakerState=SpeakerState.SPEACH;
	}

	void onVoiceEndSpeach(AudioClip clip)
	{
		if (mode==Mode.MEETING)
		{
			// Only clips named "voice" or matching the default clip count, and only the first one
			// while no name is held. It is renamed "myname", and the confirmation sequence ends in
			// onMeetingFinish.
			if ((clip.name=="voice")||(clip.name==audioUserNameDefault.name))
			{
				if (audioMyName==null)
				{
					audioMyName=clip;
					audioMyName.name="myname";

					voiceCatcher.EndCatching();
					audioPlayer.playAudio(audioPersYourNameIs,null,0);
					audioPlayer.playAudio(audioMyName,null,0);
					audioPlayer.playAudio(audioPersIsCorrect,onMeetingFinish,1);
					textSubmitGoDown(false);
		
					Debug.Log("audioName saved: "+audioMyName);
				}
			}
		}
		else
		{
			// In talking mode, the end of any speech re-arms the idle timer and returns to the
			// idle animation.
			nextSpeachTime=getNextSpeachTime();

			speakerState=SpeakerState.IDLE;
			voiceCatcherObj.playAnimation(clipPersIdle);
		}
	}

	void onMeetingFinish()
	{
		MenuSubmit menu=PUBLIC.OpenMenu("MENU-SUBMIT").GetComponent<MenuSubmit>();
		menu.Init(submitYes,submitNo);

		speakerState=SpeakerState.IDLE;
		voiceCatcherObj.playAnimation(clipPersIdle);		
	}

	void submitYes()
	{
		// Confirmed: the name is persisted and the panel fades out over 0.5 s.
		ACCOUNT.SaveAudioMyName(audioMyName);
		objSubmitEnable(false,0.5f);
		mode=Mode.TALKING;

		StartCatching();
	}

	void submitNo()
	{
		StartCatching();
		audioMyName=null;
		onRename();
	}

	
	public AudioClip[] audioPersOnPleasure;
	public AudioClip audioPersOnAttack;

	public AnimationClip clipPersOnPleasure;
	public AnimationClip clipPersOnAttack;

	bool   isKroshAction;

	Randomizer rndAudioPersSpeaches;
	Randomizer rndAudioPersPleasure;
		 
	void onKroshPleasure()
	{
		// Reactions are ignored while the character's AudioSource plays or another reaction runs.
		// isKroshAction is cleared only in onKroshActionComplete, and the idle timer stays
		// disarmed until then.
		if ((!voiceCatcherObj.GetComponent<AudioSource>().isPlaying)&&
			(!isKroshAction))
		{
			isKroshAction=true;

			StopCatching();

			clipPersAction=new AnimationClip[1]{clipPersOnPleasure};

			StartSpeach(audioPersOnPleasure[rndAudioPersPleasure.GetRandom()],onKroshActionComplete,0);

			nextSpeachTime=-1;
		}		
	}

	void onKroshAttack()
	{
		if ((!voiceCatcherObj.GetComponent<AudioSource>().isPlaying)&&
			(!isKroshAction))
		{
			isKroshAction=true;	

			StopCatching();

			clipPersAction=new AnimationClip[1]{clipPersOnAttack};

			StartSpeach(audioPersOnAttack,onKroshActionComplete,0);

			nextSpeachTime=-1;
		}		
	}

	void onKroshActionComplete()
	{
		isKroshAction=false;	
		StartCatching();
		nextSpeachTime=getNextSpeachTime();
	}
	
	override protected void onClose()
	{
		// Music is restored only if it was unmuted at Init and the manager still exists.
		if ((!musicMute)&&(SoundManager.MANAGER!=null))
		{
			SoundManager.MANAGER.Unmute();
		}

		voiceCatcher.EndCatching();
	}

	void onOtherApps()
	{
		Debug.Log("other apps");

		// The message is stored before Close so the scene ends with it.
		onKillMessage=MESSAGE_OTHER_APPS;

		Close();
	}
	
	MenuExit   menuExit;

	void onMenuExitClose()
	{
		menuExit=null;

		StartCatching();
	}



	override protected void onAndroidEscape()
	{
		// At most one exit menu exists at a time. Its kill action clears menuExit and resumes
		// listening, and it is parented to this object.
		if (menuExit==null)
		{
			StopCatching();

			menuExit=PUBLIC.GetMenu("MENU-EXIT",Camera.main.transform,10).GetComponent<MenuExit>();

			menuExit.SetOnKillAction(onMenuExitClose);

			menuExit.Activate();

			menuExit.transform.parent=transform;
		}		
	}
}
