// Stand-in for the prime31 AdMob Android plugin (older API without AdMobAdType): the members
// src/BannerAdmobAndroid.cs uses, written from that caller. It keeps the banner's state (created,
// hidden) and reports a received ad for every request made while a banner exists; nothing is
// drawn. Interstitials are never ready (the game passes no interstitial id). Every answer is
// raised synchronously inside the call.
using System;

public enum AdMobAndroidAd
{
	phone320x50,
	tablet300x250,
	tablet468x60,
	tablet728x90,
	smartBanner
}

public enum AdMobAdPlacement
{
	TopLeft,
	TopCenter,
	TopRight,
	Centered,
	BottomLeft,
	BottomCenter,
	BottomRight
}

public static class AdMobAndroid
{
	static bool bannerCreated;
	static bool bannerHidden;
	static AdMobAdPlacement placement;
	static string bannerUnitId;

	/// <summary>For tests to read: a banner exists (created and not destroyed).</summary>
	public static bool IsBannerCreated
	{
		get { return bannerCreated; }
	}

	/// <summary>For tests to read: a banner exists and is not hidden.</summary>
	public static bool IsBannerShown
	{
		get { return bannerCreated && !bannerHidden; }
	}

	/// <summary>For tests to read: where the last banner was created.</summary>
	public static AdMobAdPlacement BannerPlacement
	{
		get { return placement; }
	}

	/// <summary>For tests to read: the ad unit id of the last banner created.</summary>
	public static string BannerUnitId
	{
		get { return bannerUnitId; }
	}

	/// <summary>Creates (or replaces) the banner, shown, and reports a received ad.</summary>
	public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		bannerUnitId = adUnitId;
		AdMobAndroid.placement = placement;
		bannerCreated = true;
		bannerHidden = false;
		AdMobAndroidManager.RaiseReceivedAd();
	}

	/// <summary>A new request for the existing banner; without a banner nothing happens.</summary>
	public static void refreshAd()
	{
		if (bannerCreated)
			AdMobAndroidManager.RaiseReceivedAd();
	}

	public static void hideBanner(bool shouldHide)
	{
		if (bannerCreated)
			bannerHidden = shouldHide;
	}

	public static void destroyBanner()
	{
		bannerCreated = false;
		bannerHidden = false;
	}

	/// <summary>No interstitial is ever loaded here.</summary>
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

	/// <summary>Test hook (only a test's own call may use this): no banner, as before the first createBanner. Listeners stay.</summary>
	public static void ResetState()
	{
		bannerCreated = false;
		bannerHidden = false;
		placement = default(AdMobAdPlacement);
		bannerUnitId = null;
	}
}

public static class AdMobAndroidManager
{
	// Every event the caller subscribes to; some are never raised here.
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
}
