// Stand-in for the prime31 Chartboost Android plugin: the members src/BannerChartBoostAndroid.cs
// uses, written from that caller. It caches an interstitial or a rewarded video per location when
// asked (reporting the cache), and showing a cached one uses it up and reports its finish (a
// rewarded video reports its completion first). Nothing is drawn. Every answer is raised
// synchronously inside the call.
using System;
using System.Collections.Generic;

public static class ChartboostAndroid
{
	/// <summary>The reward reported when a rewarded video completes.</summary>
	public const int RewardAmount = 1;

	const string FinishReason = "closed";

	static readonly HashSet<string> cachedInterstitials = new HashSet<string>();
	static readonly HashSet<string> cachedRewardedVideos = new HashSet<string>();
	static bool initialized;

	/// <summary>For tests to read: init has been called.</summary>
	public static bool IsInitialized
	{
		get { return initialized; }
	}

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		initialized = true;
	}

	public static void cacheInterstitial(string location)
	{
		cachedInterstitials.Add(Key(location));
		ChartboostAndroidManager.RaiseDidCacheInterstitial(location);
	}

	public static bool hasCachedInterstitial(string location)
	{
		return cachedInterstitials.Contains(Key(location));
	}

	/// <summary>Shows the cached interstitial, which is then no longer cached; with none cached, reports a failure to load.</summary>
	public static void showInterstitial(string location)
	{
		if (!cachedInterstitials.Remove(Key(location)))
		{
			ChartboostAndroidManager.RaiseDidFailToCacheInterstitial(location, "No interstitial cached for this location.");
			return;
		}
		ChartboostAndroidManager.RaiseDidFinishInterstitial(location, FinishReason);
	}

	public static void cacheRewardedVideo(string location)
	{
		cachedRewardedVideos.Add(Key(location));
		ChartboostAndroidManager.RaiseDidCacheRewardedVideo(location);
	}

	public static bool hasCachedRewardedVideo(string location)
	{
		return cachedRewardedVideos.Contains(Key(location));
	}

	/// <summary>Shows the cached video, which is then no longer cached: reports its completion, then its finish.</summary>
	public static void showRewardedVideo(string location)
	{
		if (!cachedRewardedVideos.Remove(Key(location)))
		{
			ChartboostAndroidManager.RaiseDidFailToLoadRewardedVideo(location, "No rewarded video cached for this location.");
			return;
		}
		ChartboostAndroidManager.RaiseDidCompleteRewardedVideo(RewardAmount);
		ChartboostAndroidManager.RaiseDidFinishRewardedVideo(location, FinishReason);
	}

	/// <summary>Test hook (only a test's own call may use this): nothing cached, not initialized. Listeners stay.</summary>
	public static void ResetState()
	{
		cachedInterstitials.Clear();
		cachedRewardedVideos.Clear();
		initialized = false;
	}

	static string Key(string location)
	{
		return location ?? "";
	}
}

public static class ChartboostAndroidManager
{
	// Every event the caller subscribes to; some are never raised here.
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

	internal static void RaiseDidCacheInterstitial(string location)
	{
		if (didCacheInterstitialEvent != null)
			didCacheInterstitialEvent(location);
	}

	internal static void RaiseDidFailToCacheInterstitial(string location, string error)
	{
		if (didFailToCacheInterstitialEvent != null)
			didFailToCacheInterstitialEvent(location, error);
	}

	internal static void RaiseDidFinishInterstitial(string location, string reason)
	{
		if (didFinishInterstitialEvent != null)
			didFinishInterstitialEvent(location, reason);
	}

	internal static void RaiseDidCacheRewardedVideo(string location)
	{
		if (didCacheRewardedVideoEvent != null)
			didCacheRewardedVideoEvent(location);
	}

	internal static void RaiseDidFailToLoadRewardedVideo(string location, string error)
	{
		if (didFailToLoadRewardedVideoEvent != null)
			didFailToLoadRewardedVideoEvent(location, error);
	}

	internal static void RaiseDidFinishRewardedVideo(string location, string reason)
	{
		if (didFinishRewardedVideoEvent != null)
			didFinishRewardedVideoEvent(location, reason);
	}

	internal static void RaiseDidCompleteRewardedVideo(int reward)
	{
		if (didCompleteRewardedVideoEvent != null)
			didCompleteRewardedVideoEvent(reward);
	}
}
