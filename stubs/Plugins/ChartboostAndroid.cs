// Stand-in for the prime31 Chartboost Android plugin: the members src/BannerChartBoostAndroid.cs
// uses, written from that caller. It caches an interstitial or a rewarded video per location when
// asked (reporting the cache); showing a cached one uses it up and reports its finish, a rewarded
// video its completion first. Nothing is drawn. Every answer is raised inside the call.
using System;
using System.Collections.Generic;

public static class ChartboostAndroid
{
	static readonly HashSet<string> interstitials = new HashSet<string>();
	static readonly HashSet<string> videos = new HashSet<string>();

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
	}

	public static void cacheInterstitial(string location)
	{
		interstitials.Add(location);
		ChartboostAndroidManager.RaiseCached(location, false);
	}

	public static bool hasCachedInterstitial(string location)
	{
		return interstitials.Contains(location);
	}

	public static void showInterstitial(string location)
	{
		if (interstitials.Remove(location))
			ChartboostAndroidManager.RaiseFinished(location, false);
	}

	public static void cacheRewardedVideo(string location)
	{
		videos.Add(location);
		ChartboostAndroidManager.RaiseCached(location, true);
	}

	public static bool hasCachedRewardedVideo(string location)
	{
		return videos.Contains(location);
	}

	public static void showRewardedVideo(string location)
	{
		if (videos.Remove(location))
			ChartboostAndroidManager.RaiseFinished(location, true);
	}

	/// <summary>Test hook: nothing cached.</summary>
	public static void ResetState()
	{
		interstitials.Clear();
		videos.Clear();
	}
}

public static class ChartboostAndroidManager
{
#pragma warning disable 0067
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string, string> didFailToCacheInterstitialEvent;
	public static event Action<string, string> didFinishInterstitialEvent;
	public static event Action<string> didCacheMoreAppsEvent;
	public static event Action<string, string> didFailToCacheMoreAppsEvent;
	public static event Action<string, string> didFinishMoreAppsEvent;
	public static event Action<string> didCacheRewardedVideoEvent;
	public static event Action<string, string> didFailToLoadRewardedVideoEvent;
	public static event Action<string, string> didFinishRewardedVideoEvent;
	public static event Action<int> didCompleteRewardedVideoEvent;
	public static event Action<string> didFailToLoadUrlEvent;
#pragma warning restore 0067

	internal static void RaiseCached(string location, bool video)
	{
		Action<string> e = video ? didCacheRewardedVideoEvent : didCacheInterstitialEvent;
		if (e != null)
			e(location);
	}

	internal static void RaiseFinished(string location, bool video)
	{
		if (video && didCompleteRewardedVideoEvent != null)
			didCompleteRewardedVideoEvent(1);
		Action<string, string> e = video ? didFinishRewardedVideoEvent : didFinishInterstitialEvent;
		if (e != null)
			e(location, "closed");
	}
}
