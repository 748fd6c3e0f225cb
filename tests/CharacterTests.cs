/*
 * Drives the talking character of the main scene through the PlayerLoop host in simulated time.
 * Each test resets engine and game statics, stores the microphone setting (and optionally a name
 * recording) in ACCOUNT, and builds the main scene. It then feeds microphone samples, taps and
 * strokes, and asserts which clip the "pers" AudioSource plays and which animation runs. The main
 * and voice fields must be fetched again after every scene load. NewRun with keepProfile between
 * two StartMain calls stands for a relaunch that keeps the saved profile.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CharacterTests
{
	GameMain main;
	AudioSource voice;

	public CharacterTests()
	{
		NewRun(false);
	}

	/// <summary>A fresh app run: engine and game statics, the profile folder kept when asked.</summary>
	static void NewRun(bool keepProfile)
	{
		// The profile folder is read before Scene.Reset and written back when asked, so the second
		// run of the first test finds the name recording the first run saved.
		string path = PlayerLoop.PersistentDataPath;
		Scene.Reset();
		if (keepProfile)
			PlayerLoop.PersistentDataPath = path;
		// GameMain keeps lastStartTime and firstStart in statics, which a scene load does not
		// touch, so each new run sets them back by reflection to -1 and true.
		typeof(GameMain).GetField("lastStartTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
		typeof(GameMain).GetField("firstStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
	}

	void StartMain(bool mic, AudioClip savedName = null)
	{
		ACCOUNT.SetMicState(mic);
		ACCOUNT.Save();
		if (savedName != null)
			ACCOUNT.SaveAudioMyName(savedName);
		// Reset follows the saves, so the scene reads the settings back from the stored profile.
		ACCOUNT.Reset();
		// Every later scene load also goes through this builder, which is how ReturnToMain sees a
		// new GameMain in main.
		PlayerLoop.SceneBuilder = name => main = Scene.BuildMain();
		PlayerLoop.LoadScene("main");
		voice = GameObject.Find("pers").GetComponent<AudioSource>();
	}

	string Playing()
	{
		return voice.isPlaying ? voice.clip.name : null;
	}

	bool Plays(string clip, float seconds = 5)
	{
		return Scene.Until(() => Playing() == clip, seconds);
	}

	bool Animates(string clip)
	{
		return GameObject.Find("pers").GetComponent<Animation>().IsPlaying(clip);
	}

	static void Say(float seconds)
	{
		// The sample count assumes 44100 per second: Say(1) queues 44100 samples of level 0.5.
		PlayerLoop.FeedMicrophone(Enumerable.Repeat(0.5f, (int)(seconds * 44100)).ToArray());
	}

	[Fact]
	public void FirstMeetingLearnsTheNameAndTheNextStartGreetsWithIt()
	{
		StartMain(true);
		Assert.True(Plays("meeting"));
		Assert.True(Scene.Until(() => Playing() == null));
		Say(1);
		Assert.True(Plays("voice"));
		Assert.True(Animates("user-speach"));
		AudioClip recorded = voice.clip;
		// One second of speech yields a 1.4 to 1.7 s clip, so the recording runs on past the end
		// of the speech.
		Assert.InRange(recorded.length, 1.4f, 1.7f);
		Assert.True(Plays("your-name-is"));
		Assert.True(Plays("myname"));
		Assert.Same(recorded, voice.clip);
		Assert.True(Plays("is-correct"));
		Assert.True(Scene.Until(() => GameObject.Find("button-yes") != null));
		PlayerLoop.Run(0.5f);

		PlayerLoop.Tap(GameObject.Find("button-yes"));
		PlayerLoop.Step();
		Assert.Null(GameObject.Find("button-yes"));
		// Four bytes per sample: a 1.5 s clip of 66150 samples makes a 264600-byte file.
		Assert.Equal(recorded.samples * 4, new FileInfo(XMLStoreClass.getPath() + "audioMyName").Length);

		NewRun(true);
		StartMain(true);
		Assert.True(Plays("hallo"));
		Assert.True(Plays("myname"));
		Assert.Equal(recorded.samples, voice.clip.samples);
	}

	[Fact]
	public void SilentMeetingTakesTheDefaultNameAndNoStartsItAgain()
	{
		StartMain(true);
		Assert.True(Plays("meeting"));
		Assert.True(Scene.Until(() => Playing() == null));
		float listening = Time.time;
		Assert.True(Plays("your-name-is", 12));
		// The default name comes 10 s after the meeting clip ends; the 0.2 s margin allows for
		// frame steps.
		Assert.InRange(Time.time - listening, 10, 10.2f);
		Assert.True(Plays("myname"));
		Assert.Same(main.audioUserNameDefault, voice.clip);
		Assert.True(Scene.Until(() => GameObject.Find("button-no") != null));
		PlayerLoop.Run(0.5f);

		PlayerLoop.Tap(GameObject.Find("button-no"));
		Assert.True(Plays("meeting"));
		Assert.False(File.Exists(XMLStoreClass.getPath() + "audioMyName"));
		Assert.True(Scene.Until(() => Playing() == null));
		Say(1);
		Assert.True(Plays("voice"));
		Assert.True(Plays("your-name-is"));
	}

	[Fact]
	public void SpeechJustBeforeTheDeadlineIsTakenNotTheDefault()
	{
		StartMain(true);
		Assert.True(Plays("meeting"));
		Assert.True(Scene.Until(() => Playing() == null));
		// Speech that starts at 9.5 s, before the 10 s deadline, is kept even though it ends after
		// it.
		PlayerLoop.Run(9.5f);
		Say(1);
		Assert.True(Plays("voice"));
		AudioClip recorded = voice.clip;
		Assert.True(Plays("myname"));
		Assert.Same(recorded, voice.clip);
	}

	[Fact]
	public void TalkingPlaysBackChattersAndAReturnWithinAnHourSkipsTheGreeting()
	{
		StartMain(true, Scene.Clip("name", 1));
		Assert.True(Plays("hallo"));
		Say(1);
		// Plays returned as soon as hallo started, so this speech falls while the character is
		// talking and gets no playback.
		Assert.False(Plays("voice", 4));
		Say(1);
		Assert.True(Plays("voice"));
		Assert.True(Animates("user-speach"));
		Assert.True(Scene.Until(() => Playing() == null));
		float idle = Time.time;
		Assert.True(Scene.Until(() => Playing() != null, 11));
		Assert.StartsWith("speach-", Playing());
		Assert.True(Animates("speach"));
		Assert.InRange(Time.time - idle, main.delayIdleMin, main.delayIdleMax + 0.1f);

		ReturnToMain();
		Assert.False(Plays("hallo", 3));
		Say(1);
		Assert.True(Plays("voice"));
		PlayerLoop.Step(3600);
		ReturnToMain();
		Assert.True(Plays("hallo"));
	}

	void ReturnToMain()
	{
		GameMain left = main;
		PlayerLoop.Tap(GameObject.Find("button-other"));
		Assert.True(Scene.Until(() => main != left && main.Ready()));
		voice = GameObject.Find("pers").GetComponent<AudioSource>();
	}

	[Fact]
	public void OnAFreshProfileTheMicrophoneButtonStartsAndStopsListeningAndRenameStartsAMeeting()
	{
		StartMain(false);
		Assert.True(Plays("hallo"));
		Assert.True(Scene.Until(() => Playing() == null));
		Say(1);
		PlayerLoop.Run(1);
		PlayerLoop.Tap(GameObject.Find("button-micro"));
		Assert.True(Scene.Until(() => Playing() != null, main.delayIdleMax));
		Assert.StartsWith("speach-", Playing());
		Assert.True(Scene.Until(() => Playing() == null));
		Say(1);
		Assert.True(Plays("voice"));
		PlayerLoop.Tap(GameObject.Find("button-micro"));
		Assert.False(Scene.Until(() => Microphone.IsRecording(null), 12));
		ACCOUNT.Reset();
		Assert.False(ACCOUNT.GetMicState());

		PlayerLoop.Tap(GameObject.Find("button-micro"));
		Assert.True(ACCOUNT.GetMicState());
		Assert.True(Scene.Until(() => Playing() == null));
		Say(1);
		Assert.True(Plays("voice"));
		Assert.True(Scene.Until(() => Playing() == null));
		PlayerLoop.Tap(GameObject.Find("button-rename"));
		Assert.True(Plays("meeting"));
		Assert.True(Scene.Until(() => Playing() == null));
		Say(1);
		Assert.True(Plays("voice"));
		Assert.True(Plays("your-name-is"));
	}

	[Fact]
	public void StrokeAndTapReactOneAtATimeAndNeverWhileSpeaking()
	{
		StartMain(true, Scene.Clip("name", 1));
		GameObject bump = GameObject.Find("bump");
		Assert.True(Plays("hallo"));
		// myname follows hallo as part of the greeting (as in the first test's second run), so the
		// stroke and tap made during hallo get no reaction of their own.
		Stroke(bump);
		PlayerLoop.Tap(bump);
		Assert.True(Plays("myname"));
		Assert.True(Scene.Until(() => Playing() == null));
		Assert.False(Scene.Until(() => Playing() != null, 1));

		Stroke(bump);
		Assert.True(Plays("pleasure", 1));
		Assert.True(Animates("on-pleasure"));
		PlayerLoop.Tap(bump);
		// A tap and a stroke during pleasure are dropped, not queued: nothing plays within a
		// second after it ends.
		Stroke(bump);
		Assert.True(Scene.Until(() => Playing() == null));
		Assert.False(Scene.Until(() => Playing() != null, 1));
		PlayerLoop.Tap(bump);
		Assert.True(Plays("attack", 1));
		Assert.True(Animates("on-attack"));
	}

	static void Stroke(GameObject target)
	{
		// Presses 80 px left of the target, moves in 20 px steps from -60 to +80 (eight moves, one
		// frame each), then releases.
		Vector2 at = PlayerLoop.ScreenPoint(target);
		PlayerLoop.PointerDown(new Vector2(at.x - 80, at.y));
		for (int x = -60; x <= 80; x += 20)
		{
			PlayerLoop.Step();
			PlayerLoop.PointerMove(new Vector2(at.x + x, at.y));
		}
		PlayerLoop.Step();
		PlayerLoop.PointerUp();
		PlayerLoop.Step();
	}
}
