/*
 * Checks small UI, sound and animation components in a bare scene. Load gives the root a Game with
 * the interface off and an optional go message, lets a delegate add the widgets, loads the scene
 * and runs one second. Helpers read alpha, picture name and text, so each test can tap, step
 * frames and compare what shows. Shown records the distinct values across a span at 60 steps per
 * second, which is how frame animations are checked. Several tests read the saved profile back
 * through ACCOUNT after Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WidgetTests
{
	public WidgetTests()
	{
		Scene.Reset();
	}

	/// <summary>Loads a scene whose Game root holds what fill adds, and runs past the fade-in.</summary>
	static void Load(Action<GameObject> fill, string onGoMessage = null)
	{
		PlayerLoop.SceneBuilder = name =>
		{
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			Game game = root.AddComponent<Game>();
			game.interfaceOn = false;
			game.onGoMessage = onGoMessage;
			fill(root);
		};
		PlayerLoop.LoadScene("widgets");
		PlayerLoop.Run(1);
	}

	static GameObject Button(string name, GameObject parent, float x)
	{
		GameObject obj = Scene.Obj(name, parent, x, 0, 80);
		obj.AddComponent<BoxCollider>();
		obj.AddComponent<MeshRenderer>();
		return obj;
	}

	static float Alpha(GameObject obj)
	{
		return obj.GetComponent<Renderer>().material.color.a;
	}

	static string Picture(Component sprite)
	{
		return sprite.GetComponent<SpriteTextureMap2D>().pictureName;
	}

	static string Txt(string name)
	{
		// Finds the child named txt at any depth under the named object.
		return ObjBase.findWithNameDeep(GameObject.Find(name), "txt").GetComponent<ObjectText>().txt;
	}

	/// <summary>Turns frames for that long and lists each new value that shows, in order.</summary>
	static string Shown(float seconds, Func<string> value)
	{
		string shown = "", last = null;
		// For example, 0.5 s is 30 steps. A value held over several frames is listed once, and
		// null is skipped. A value that returns after another value, or after null, is listed
		// again.
		for (int i = 0; i < seconds * 60; i++)
		{
			PlayerLoop.Step();
			string v = value();
			if (v != null && v != last)
				shown += " " + v;
			last = v;
		}
		return shown.Trim();
	}

	[Fact]
	public void LanguageButtonsLightTheCurrentOneAndTappingAnotherSavesIt()
	{
		GameObject ru = null, en = null;
		Load(r =>
		{
			(ru = Button("lang-ru", r, -100)).AddComponent<ControlLanguage>().language = Language.RU;
			(en = Button("lang-en", r, 100)).AddComponent<ControlLanguage>().language = Language.EN;
		});
		// The current language, RU, is lit and the other is at 0.3.
		Assert.Equal(new[] { 1f, 0.3f }, new[] { Alpha(ru), Alpha(en) });

		PlayerLoop.Tap(en);
		PlayerLoop.Step();
		Assert.Equal(Language.EN, PUBLIC.language);
		Assert.Equal(new[] { 0.3f, 1f }, new[] { Alpha(ru), Alpha(en) });
		// Tapping the current language again keeps it, and keeps it lit.
		PlayerLoop.Tap(en);
		Assert.Equal(Language.EN, PUBLIC.language);
		Assert.Equal(1f, Alpha(en));

		// RU is set only in memory, so a fresh read of the profile must bring back the saved EN.
		PUBLIC.language = Language.RU;
		ACCOUNT.Reset();
		ACCOUNT.GetScore();
		Assert.Equal(Language.EN, PUBLIC.language);
	}

	[Fact]
	public void MusicToggleFollowsAndSetsTheMuteAndSoundToggleSavesItsSetting()
	{
		// Music is saved as off before loading, so the scene starts muted.
		ACCOUNT.SetMusicState(false);
		ACCOUNT.Save();
		ObjectButton music = null, sound = null;
		Load(r =>
		{
			music = Button("music", r, -100).AddComponent<ControlMusic>();
			sound = Button("sound", r, 100).AddComponent<ControlSound>();
		});
		Assert.True(SoundManager.MANAGER.isMuted());
		Assert.False(music.GetState());
		Assert.Equal(0.3f, Alpha(music.gameObject));
		Assert.True(sound.GetState());

		PlayerLoop.Tap(music.gameObject);
		Assert.False(SoundManager.MANAGER.isMuted());
		Assert.Equal(1f, Alpha(music.gameObject));
		PlayerLoop.Tap(sound.gameObject);
		Assert.False(sound.GetState());
		// Muting from outside turns the toggle off on the next frame.
		SoundManager.MANAGER.Mute();
		PlayerLoop.Step();
		Assert.False(music.GetState());

		// The saved state after Reset reflects the taps: music on, sound off.
		ACCOUNT.Reset();
		Assert.True(ACCOUNT.GetMusicState());
		Assert.False(ACCOUNT.GetSoundState());
	}

	[Fact]
	public void ScoreAndStarsShowTheProfileAndRedrawWhenItChanges()
	{
		Load(r =>
		{
			Scene.Obj("txt", Scene.Obj("score", r)).AddComponent<ObjectText>();
			Scene.Obj("txt", Scene.Obj("stars", r)).AddComponent<ObjectText>();
			GameObject.Find("score").AddComponent<ControlScore>();
			GameObject.Find("stars").AddComponent<ControlStars>();
		});
		Assert.Equal("очки: 0", Txt("score"));
		Assert.Equal("0", Txt("stars"));

		// Score, stars and language change without touching the widgets. One Step redraws both,
		// now with the English label.
		ACCOUNT.AddScore(40);
		ACCOUNT.AddResults("scene-1A", 3);
		PUBLIC.language = Language.EN;
		PlayerLoop.Step();
		Assert.Equal("score: 40", Txt("score"));
		Assert.Equal("3", Txt("stars"));
	}

	[Fact]
	public void TappedSpriteBouncesThroughItsFramesHoldingTheTopOne()
	{
		AnimatedSprite bird = null;
		Load(r =>
		{
			GameObject obj = Scene.Obj("bird", r, 0, 0, 100);
			obj.AddComponent<BoxCollider>();
			bird = obj.AddComponent<AnimatedSprite>();
			bird.cadersName = "bird-";
			bird.lastCader = 3;
			bird.lastCaderDelay = 0.5f;
		});
		// At rest the sprite shows frame 1. A tap shows frame 2 at once, and frame 3 appears after
		// 0.5 s. The sprite then runs back 3, 2, 1 and stops.
		Assert.Equal("bird-1.png", Picture(bird));
		Assert.False(bird.isPlaying());

		PlayerLoop.Tap(bird.gameObject);
		Assert.Equal("bird-2.png", Picture(bird));
		PlayerLoop.Run(0.5f);
		Assert.Equal("bird-3.png", Picture(bird));
		Assert.Equal("bird-3.png bird-2.png bird-1.png", Shown(0.5f, () => Picture(bird)));
		Assert.False(bird.isPlaying());
	}

	[Fact]
	public void LoopingSpriteStartsOnItsMessageAnnouncesItsLoopAndStopsOnItsMessage()
	{
		AnimatedSprite sun = null;
		AnimatedSpriteCaders fish = null, worm = null;
		Load(r =>
		{
			sun = Scene.Obj("sun", r).AddComponent<AnimatedSprite>();
			sun.cadersName = "sun-";
			sun.lastCader = 3;
			sun.caderDelay = 0.5f;
			sun.frontAndBack = false;
			sun.loop = true;
			sun.loopDelay = 1;
			sun.startMessage = "GO";
			sun.onLoopMessage = "SUN-LOOP";
			sun.messageToStop = "HALT";
			fish = Scene.Obj("fish", r).AddComponent<AnimatedSpriteCaders>();
			fish.cadersName = "fish-";
			fish.caders = new[] { 1, 3, 2 };
			fish.startMessage = "SUN-LOOP";
			worm = Scene.Obj("worm", r).AddComponent<AnimatedSpriteCaders>();
			worm.cadersName = "worm-";
			worm.caders = new[] { 1, 3, 2 };
			worm.frontAndBack = false;
			worm.loop = worm.startOnAwake = true;
			GameObject halt = Scene.Obj("halt", r, 200, 0, 80);
			halt.AddComponent<BoxCollider>();
			halt.AddComponent<TouchObject>().onTapMessage = "HALT";
		}, "GO");
		// GO, the scene's go message, starts sun. fish waits for SUN-LOOP and has no picture yet.
		Assert.True(sun.isPlaying());
		Assert.Null(Picture(fish));

		// Once sun loops, fish runs its caders list to the end and back, then stops.
		Assert.Equal("fish-3.png fish-2.png fish-3.png fish-1.png", Shown(1.5f, () => Picture(fish)));
		Assert.False(fish.isPlaying());
		// At 0.5 s per frame with a loopDelay of 1, sun shows 2 and 3, then wraps to 1.
		Assert.Equal("sun-2.png sun-3.png sun-1.png", Shown(1.2f, () => Picture(sun)));
		// worm loops 1, 3, 2 without going back, so 2 wraps to 1.
		Assert.Contains("worm-3.png worm-2.png worm-1.png worm-3.png", Shown(0.5f, () => Picture(worm)));
		// The tap's HALT stops sun at once, and frame 1 holds for two seconds.
		PlayerLoop.Tap(GameObject.Find("halt"));
		Assert.False(sun.isPlaying());
		Assert.Equal("sun-1.png", Shown(2, () => Picture(sun)));
	}

	[Fact]
	public void AtlasAnimationStepsTheSpriteRectangleRowByRowAndWraps()
	{
		Sprite2D sprite = null;
		Load(r =>
		{
			AnimationCaders anim = Scene.Obj("flame", r).AddComponent<AnimationCaders>();
			anim.cadersNumber = 7;
			sprite = anim.GetComponent<Sprite2D>();
			// x steps by 102 from 4 up to 412. The next frame moves to row y 110, and after the
			// seventh frame, (106, 110), it wraps to (4, 8).
			sprite.textureCoords = new Rect(4, 8, 100, 100);
		});
		string shown = Shown(1.5f, () => sprite.MeshCoords.x + "," + sprite.MeshCoords.y + "," + sprite.MeshCoords.width);
		Assert.Contains("412,8,100 4,110,100 106,110,100 4,8,100 106,8,100", shown);
	}

	[Fact]
	public void CameraAndBorderFitATallScreen()
	{
		// Camera2D is added by its type name. It must make the camera orthographic with size 384.
		// Border must scale both tracery-3 objects, even the nested one, to 4/3 in y and page-bg
		// from 2 to 8/3. It must also move tracery-1 and tracery-2 from ±300 to ±396.
		PlayerLoop.SetScreen(1080, 1920);
		Load(r =>
		{
			Camera.main.orthographic = false;
			Camera.main.gameObject.AddComponent(Type.GetType("Camera2D, Assembly-CSharp"));
			GameObject frame = Scene.Obj("frame", r);
			frame.AddComponent<Border>();
			Scene.Obj("tracery-3", frame);
			Scene.Obj("tracery-3", Scene.Obj("side", frame));
			Scene.Obj("page-bg", frame, 0, 0, 2);
			Scene.Obj("tracery-1", frame, 0, 300);
			Scene.Obj("tracery-2", frame, 0, -300);
		});
		Assert.True(Camera.main.orthographic);
		Assert.Equal(384, Camera.main.orthographicSize);
		Assert.Equal(4 / 3f, ObjBase.findWithNameDeep(GameObject.Find("frame"), "tracery-3").transform.localScale.y, 3);
		Assert.Equal(4 / 3f, ObjBase.findWithNameDeep(GameObject.Find("side"), "tracery-3").transform.localScale.y, 3);
		Assert.Equal(8 / 3f, GameObject.Find("page-bg").transform.localScale.y, 3);
		Assert.Equal(396, GameObject.Find("tracery-1").transform.localPosition.y, 2);
		Assert.Equal(-396, GameObject.Find("tracery-2").transform.localPosition.y, 2);
	}

	[Fact]
	public void CardFlipsOpenOnceReportingItsIdAndFlipsBackWhenClosed()
	{
		GamePuzzleFind_Item card = null;
		List<string> reports = new List<string>();
		Load(r =>
		{
			card = Scene.Obj("card", Scene.Obj("cards", r, 0, 0, 100)).AddComponent<GamePuzzleFind_Item>();
			// The callbacks receive the card's instance id, and the back shows up under the card
			// as a clone.
			card.Init(Scene.Obj("card-border", r, -400), Scene.Obj("card-back", r, -400), id => reports.Add("open " + id), id => reports.Add("close " + id));
			card.SetActive(true);
		});
		GameObject back = ObjBase.findWithNameDeep(card.gameObject, "card-back(Clone)");
		int id = card.gameObject.GetInstanceID();

		// A second tap during the flip must not report again. The open report must come 0.15 to
		// 0.25 s after the first tap, with scale back at one.
		PlayerLoop.Tap(card.gameObject);
		float tapped = Time.time;
		Assert.True(card.IsOpen());
		Assert.True(Scene.Until(() => !back.activeSelf, 1));
		PlayerLoop.Tap(card.gameObject);
		Assert.True(Scene.Until(() => reports.Count > 0, 1));
		Assert.InRange(Time.time - tapped, 0.15f, 0.25f);
		Assert.Equal(Vector3.one, card.transform.localScale);
		PlayerLoop.Run(1);
		Assert.Equal(new[] { "open " + id }, reports);

		// Closing shows the back again and sends one close report.
		card.CloseItem();
		Assert.True(Scene.Until(() => reports.Count > 1, 1));
		Assert.True(back.activeSelf);
		Assert.False(card.IsOpen());
		Assert.Equal("close " + id, reports[1]);
	}

	[Fact]
	public void AudioPlayerPlaysQueuedClipsInTurnEachActionAfterItsClipAndDelay()
	{
		Load(r => { });
		List<string> done = new List<string>();
		// first plays for 1 s and its action runs when it ends. second follows at once, and its
		// action runs after its 0.5 s. third, passed 1, is silent at 1.7 s and playing by 2.7 s.
		AudioPlayer.PlayAudio(Scene.Clip("first", 1), () => done.Add("first"), 0);
		AudioPlayer.PlayAudio(Scene.Clip("second", 0.5f), () => done.Add("second"), 0);
		AudioPlayer.PlayAudio(Scene.Clip("third", 0.5f), null, 1);
		PlayerLoop.Run(0.5f);
		AudioSource source = ObjBase.ROOT.GetComponent<AudioSource>();
		Assert.Equal("first", source.clip.name);
		Assert.Empty(done);
		PlayerLoop.Run(0.6f);
		Assert.Equal(new[] { "first" }, done);
		Assert.Equal("second", source.clip.name);
		Assert.True(source.isPlaying);
		PlayerLoop.Run(0.6f);
		Assert.Equal(new[] { "first", "second" }, done);
		Assert.False(source.isPlaying);
		PlayerLoop.Run(1);
		Assert.Equal("third", source.clip.name);
	}

	[Fact]
	public void ClipSetPlaysEveryClipOfItsSetNeverOverOnePlaying()
	{
		ObjBase speaker = null;
		Load(r => speaker = Scene.Obj("speaker", r).AddComponent<ObjBase>());
		AudioClipSet set = new AudioClipSet { objBase = speaker, audioClips = new[] { Scene.Clip("a", 0.5f), Scene.Clip("b", 0.5f), Scene.Clip("c", 0.5f) } };
		HashSet<string> played = new HashSet<string>();
		// A second Play while a clip sounds keeps that clip. Six rounds spaced 0.6 s apart must
		// reach all three clips.
		for (int i = 0; i < 6; i++)
		{
			set.Play();
			string clip = speaker.GetComponent<AudioSource>().clip.name;
			set.Play();
			Assert.Equal(clip, speaker.GetComponent<AudioSource>().clip.name);
			played.Add(clip);
			PlayerLoop.Run(0.6f);
		}
		Assert.Equal(3, played.Count);
	}
}
