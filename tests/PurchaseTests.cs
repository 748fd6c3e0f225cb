/*
 * Runs the purchase, billing and advertising flows against the test stores and the closed HTTP
 * port. Boot resets the engine, the billing and banner statics and the Spy record, then registers
 * builders for start, main, the purchase scene and plain levels that are won by tapping "target".
 * Most tests reach the purchase scene through ToIap, which wins the free level scene-1 and presses
 * next. Spy collects the messages sent to ROOT, so a test can check whether an interstitial
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	class Spy : ObjBase
	{
		/// <summary>
		/// Static, so it survives scene loads; Boot clears it.
		/// </summary>
		public static readonly List<string> got = new List<string>();

		protected override void CatchMessage(string message)
		{
			got.Add(message);
		}
	}

	/// <summary>
	/// Index i holds the word for digit i, which turns the spoken code's words into button-i names.
	/// </summary>
	static readonly string[] digits = { "ноль", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
	const string Finished = BANNER.MESSAGE_INTERSTITIAL_FINISHED;

	public PurchaseTests()
	{
		Boot();
	}

	/// <summary>A fresh engine and game: scenes start, main, iap, and plain levels won by tapping "target".</summary>
	static void Boot()
	{
		Scene.Reset();
		// Billing and banner counters are private statics that would otherwise carry over from an
		// earlier test or an earlier Boot in the same test.
		Set(typeof(IAB), "available", false);
		Set(typeof(IAB), "skuListAvailable", null);
		Set(typeof(BANNER), "countRound", 0);
		Set(typeof(BANNER), "countRoundVideo", 0);
		Set(typeof(GameMain), "lastStartTime", -1f);
		Set(typeof(GameMain), "firstStart", true);
		Spy.got.Clear();
		PlayerLoop.SceneBuilder = name =>
		{
			if (name == "main")
			{
				Scene.BuildMain();
				return;
			}
			Scene.Camera();
			GameObject root = Scene.Obj(name, null);
			if (name == "start")
				root.AddComponent<GameStart>().interfaceOn = false;
			else if (name == "iap")
			{
				root.AddComponent<GameIAP>().interfaceOn = false;
				foreach (string button in new[] { "button-iap", "button-restore", "button-ads", "button-close" })
				{
					// childCount is read before each button is added, so the four buttons stack at
					// y = 200, 50, -100 and -250.
					GameObject obj = Scene.Obj(button, root, 300, 200 - 150 * root.transform.childCount, 100);
					obj.AddComponent<BoxCollider>();
					obj.AddComponent<TouchObject>();
				}
				Scene.Obj("txt-cost", root).AddComponent<ObjectText>();
			}
			else
			{
				Game game = root.AddComponent<Game>();
				game.messageToWin = "WIN";
				GameObject target = Scene.Obj("target", root, 200, 0, 100);
				target.AddComponent<BoxCollider>();
				// A tap on the target sends "WIN", the message the Game waits for, so one tap wins
				// the level.
				target.AddComponent<TouchObject>().onTapMessage = "WIN";
			}
		};
	}

	static void Set(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	static GameObject Find(string obj, string child)
	{
		return ObjBase.findWithNameDeep(GameObject.Find(obj), child);
	}

	static string Text(string obj, string child)
	{
		return Find(obj, child).GetComponent<ObjectText>().txt;
	}

	static void Load(string scene)
	{
		PlayerLoop.LoadScene(scene);
		PlayerLoop.Run(1);
	}

	/// <summary>Taps the object and returns the scene that loads after it.</summary>
	static string TapLoads(GameObject target)
	{
		int n = PlayerLoop.Log.Count;
		PlayerLoop.Tap(target);
		// Waits up to 2 seconds for any new load request, then returns the scene that is loaded,
		// which may be the same one as before.
		Scene.Until(() => PlayerLoop.Log.Skip(n).Any(line => line.StartsWith("Application.LoadLevel")), 2);
		PlayerLoop.Run(1);
		return Application.loadedLevelName;
	}

	/// <summary>Wins the free level scene-1 and presses next: the level after it is not free.</summary>
	static void ToIap()
	{
		Game.SetCurrLevel(LEVELS.GetLevel("scene-1"));
		Load("scene-1");
		PlayerLoop.Tap(Find("MENU-INTRO(Clone)", "button-start"));
		PlayerLoop.Tap(GameObject.Find("target"));
		// The wait gives the win menu time to appear before its next button is tapped.
		PlayerLoop.Run(1.1f);
		Assert.Equal("iap", TapLoads(Find("MENU-WIN(Clone)", "button-next")));
	}

	static float Darkness()
	{
		return PUBLIC.DARKNESS.GetComponent<Renderer>().material.color.a;
	}

	[Fact]
	public void BuyingIsRefusedWithoutTheServerAndExitAndEscapeLeadToMain()
	{
		ToIap();
		Assert.Equal("75 руб.", Text("iap", "txt-cost"));
		// With no server, the purchase fails. The failure darkens the screen fully, and the first
		// close removes it within 0.6 s while the version stays LITE.
		PlayerLoop.Tap(Find("iap", "button-iap"));
		Assert.True(Scene.Until(() => Scene.Logged("GameIAP --- CatchMessage: IAP_PURCHASE_FAILED"), 1));
		Assert.Equal(1f, Darkness());
		Assert.True(Scene.Logged("WWW http://server.example/echo.php"));
		Assert.True(Scene.Logged("FLURRY IABFail: server echo failed"));
		PlayerLoop.Tap(Find("iap", "button-close"));
		PlayerLoop.Run(0.6f);
		Assert.Equal(0f, Darkness());
		Assert.Equal(RecordAccount.Version.LITE, ACCOUNT.GetVersion());

		// The second close leaves for main, and Escape on the purchase scene also returns to main.
		Assert.Equal("main", TapLoads(Find("iap", "button-close")));
		Assert.Equal("iap", TapLoads(Find("main", "button-buy")));
		PlayerLoop.KeyDown(KeyCode.Escape);
		Assert.True(Scene.Until(() => Application.loadedLevelName == "main", 2));
	}

	[Fact]
	public void AdsUnlockTheLevelsShowTheBannerAndOpenTheNextLevel()
	{
		ToIap();
		Assert.False(AdMobAndroid.IsBannerShown);
		// Choosing ads opens scene-1A as a free level, shows the banner and reaches its intro
		// menu.
		Assert.Equal("scene-1A", TapLoads(Find("iap", "button-ads")));
		Assert.Same(LEVELS.GetLevel("scene-1A"), Game.GetCurrLevel());
		Assert.True(LEVELS.IsFreeLevel("scene-1A"));
		Assert.True(AdMobAndroid.IsBannerShown);
		Assert.NotNull(GameObject.Find("MENU-INTRO(Clone)"));
	}

	[Fact]
	public void BillingAtStartDecidesTheVersion()
	{
		// A plain start keeps LITE with billing available. Owning ID0 sends the echo request and
		// sets FULL with no banner.
		Load("start");
		Assert.Equal(RecordAccount.Version.LITE, ACCOUNT.GetVersion());
		Assert.True(IAB.Available());

		Boot();
		GoogleIAB.SetOwned(IAB.ID0);
		Load("start");
		PlayerLoop.Run(1);
		Assert.True(Scene.Logged("WWW http://server.example/echo.php"));
		Assert.Equal(RecordAccount.Version.FULL, ACCOUNT.GetVersion());
		Assert.False(BANNER.IsVisible());

		// Boot picks a new profile folder, so the old path is put back to reload the FULL profile.
		// Starting without the owned product then changes it to WILD.
		string profile = PlayerLoop.PersistentDataPath;
		Boot();
		PlayerLoop.PersistentDataPath = profile;
		Assert.Equal(RecordAccount.Version.FULL, ACCOUNT.GetVersion());
		Load("start");
		Assert.Equal(RecordAccount.Version.WILD, ACCOUNT.GetVersion());

		Boot();
		// Without billing support the version is WILD, billing is unavailable and the banner is
		// shown.
		GoogleIAB.SetBillingSupported(false);
		Load("start");
		Assert.Equal(RecordAccount.Version.WILD, ACCOUNT.GetVersion());
		Assert.False(IAB.Available());
		Assert.True(AdMobAndroid.IsBannerShown);
	}

	[Fact]
	public void WithTheBannerShownALaterLevelShowsAnInterstitialAtItsIntro()
	{
		ToIap();
		ObjBase.ROOT.AddComponent<Spy>();
		// Ten seconds of play before choosing ads lets an interstitial be ready when scene-1A
		// opens.
		PlayerLoop.Run(10);
		Assert.Equal("scene-1A", TapLoads(Find("iap", "button-ads")));
		Assert.True(Scene.Until(() => Spy.got.Contains(Finished), 1));

		Spy.got.Clear();
		Assert.True(BANNER.HasInterstitial());
		Game.SetCurrLevel(LEVELS.GetLevel(0));
		// Opening scene-0A afterwards does not end an interstitial, even though one is loaded.
		Load("scene-0A");
		PlayerLoop.Run(1);
		Assert.DoesNotContain(Finished, Spy.got);
	}

	[Fact]
	public void InTheFullVersionTheMainMenuAdWaitsForTheParentCode()
	{
		GoogleIAB.SetOwned(IAB.ID0);
		ACCOUNT.SetMicState(false);
		Load("main");
		ObjBase.ROOT.AddComponent<Spy>();
		// The first tap on the other-games button does not show the code menu; the second does.
		Assert.Equal("main", TapLoads(Find("main", "button-other")));
		Assert.Null(GameObject.Find("MENU-ENTER-CODE(Clone)"));
		Assert.Equal("main", TapLoads(Find("main", "button-other")));
		Assert.Equal("Другие игры", Text("MENU-ENTER-CODE(Clone)", "txt-caption"));
		// Three wrong digits close the menu without an ad, while the text still showed "00" after
		// two.
		PlayerLoop.Tap(Find("MENU-ENTER-CODE(Clone)", "button-0"));
		PlayerLoop.Tap(Find("MENU-ENTER-CODE(Clone)", "button-0"));
		Assert.Equal("00", Text("MENU-ENTER-CODE(Clone)", "txt-entered"));
		PlayerLoop.Tap(Find("MENU-ENTER-CODE(Clone)", "button-0"));
		Assert.Null(GameObject.Find("MENU-ENTER-CODE(Clone)"));
		Assert.DoesNotContain(Finished, Spy.got);

		TapLoads(Find("main", "button-other"));
		TapLoads(Find("main", "button-other"));
		// The words in txt-code are mapped through digits to button indexes. Entering the right
		// code closes the menu and the interstitial finishes.
		foreach (string word in Text("MENU-ENTER-CODE(Clone)", "txt-code").Split(' '))
			PlayerLoop.Tap(Find("MENU-ENTER-CODE(Clone)", "button-" + Array.IndexOf(digits, word)));
		Assert.Null(GameObject.Find("MENU-ENTER-CODE(Clone)"));
		Assert.Contains(Finished, Spy.got);
	}

	[Fact]
	public void AdRoundsRewardsAndClose()
	{
		Load("start");
		BANNER admob = BANNER.provider;
		Assert.False(BANNER.IsVisible());
		// With no provider the banner counts as visible.
		BANNER.provider = null;
		Assert.True(BANNER.IsVisible());
		BANNER.provider = admob;

		BANNER.Create();
		Assert.Equal(Screen.width, BANNER.getSize().x);
		PlayerLoop.Run(11);
		Assert.True(BANNER.HasInterstitial());
		// Interstitials are asked for on every second round, starting with the second.
		Assert.Equal(new[] { false, true, false, true }, Enumerable.Range(0, 4).Select(i => BANNER.RequiredInterstitial()));
		List<int> rewards = new List<int>();
		// The reward callback gets 1 at once. Rewarded video is not required again until it is
		// requested.
		BANNER.ShowRewardedVideo(rewards.Add);
		Assert.Equal(new[] { 1 }, rewards);
		Assert.Equal(new[] { false, false, false }, Enumerable.Range(0, 3).Select(i => BANNER.RequiredRewardedVideo()));
		BANNER.RequestRewardedVideo();
		Assert.True(BANNER.RequiredRewardedVideo());

		BANNER.Close();
		Assert.False(BANNER.IsVisible());
		Assert.False(AdMobAndroid.IsBannerShown);
		Assert.False(BANNER.HasInterstitial());
		Assert.False(BANNER.HasRewardedVideo());

		// A banner hidden while its retry timer runs stays hidden.
		AdMobAndroid.NoFill = true;
		BANNER.Create();
		BANNER.Close();
		AdMobAndroid.NoFill = false;
		PlayerLoop.Run(8);
		Assert.False(BANNER.IsVisible());
	}

	[Fact]
	public void ConsumedProductsCreditMoneyOnlyAfterTheServerConfirms()
	{
		Load("start");
		// ID1 maps to its money pack, while ID0 has none.
		Assert.Same(IAP.MONEY_ID1, IAB.GetMoney(IAB.ID1));
		Assert.Null(IAB.GetMoney(IAB.ID0));
		GoogleIAB.SetOwned(IAB.ID3);
		// The consumed product is sent for server verification, and because verification fails no
		// money is added.
		GoogleIAB.consumeProduct(IAB.ID3);
		PlayerLoop.Run(0.1f);
		Assert.True(Scene.Logged("WWW http://server.example/verifyGooglePurchase.php"));
		Assert.True(Scene.Logged("FLURRY IABFail: verification failed"));
		Assert.Equal(0, ACCOUNT.GetMoney().ingame);

		// These two calls leave 850 in-game money and record the ID5 pack as the last purchase.
		IAB.onConsumeComplete(IAB.ID5);
		IAB.onConsumeComplete("unknown");
		Assert.Equal(850, ACCOUNT.GetMoney().ingame);
		Assert.Same(IAP.MONEY_ID5, IAP.purchasedMoney);
	}
}
