// Stand-in for the prime31 AdMob Android plugin: the members src/BannerAdmobAndroid.cs uses,
// written from that caller. It keeps the banner's state and reports a received ad for every
// request made while a banner exists, or a failed one while a test has set NoFill; nothing is
// drawn. No interstitial is ever loaded (the game passes no interstitial id). Every answer is
// raised inside the call.
using System;

public enum AdMobAndroidAd
{
	smartBanner
}

public enum AdMobAdPlacement
{
	TopCenter,
	BottomCenter
}

public static class AdMobAndroid
{
	static bool created;
	static bool hidden;

	/// <summary>For tests to set: banner requests get no ad.</summary>
	public static bool NoFill;

	/// <summary>For tests to read: a banner exists and is not hidden.</summary>
	public static bool IsBannerShown
	{
		get { return created && !hidden; }
	}

	public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		created = true;
		hidden = false;
		refreshAd();
	}

	public static void refreshAd()
	{
		if (created && NoFill)
			AdMobAndroidManager.RaiseFailedToReceiveAd("no fill");
		else if (created)
			AdMobAndroidManager.RaiseReceivedAd();
	}

	public static void hideBanner(bool shouldHide)
	{
		hidden = shouldHide;
	}

	public static void destroyBanner()
	{
		created = false;
	}

	public static void requestInterstital(string interstitialUnitId)
	{
	}

	public static bool isInterstitalReady()
	{
		return false;
	}

	public static void displayInterstital()
	{
	}

	/// <summary>Test hook: no banner.</summary>
	public static void ResetState()
	{
		created = false;
		hidden = false;
		NoFill = false;
	}
}

public static class AdMobAndroidManager
{
#pragma warning disable 0067
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action dismissingScreenEvent;
	public static event Action leavingApplicationEvent;
	public static event Action presentingScreenEvent;
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;
	public static event Action interstitialDismissingScreenEvent;
	public static event Action interstitialLeavingApplicationEvent;
	public static event Action interstitialPresentingScreenEvent;
#pragma warning restore 0067

	internal static void RaiseReceivedAd()
	{
		if (receivedAdEvent != null)
			receivedAdEvent();
	}

	internal static void RaiseFailedToReceiveAd(string error)
	{
		if (failedToReceiveAdEvent != null)
			failedToReceiveAdEvent(error);
	}
}
