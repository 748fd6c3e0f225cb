/*
 * Drives the ChartBoost plugin for interstitials and rewarded videos; it shows no banner, and
 * showBanner and hideBanner only flip bannerHidden, which blocks the plugin's cache, check and
 * show calls while set. Interstitials use one fixed location, readyInterstitial follows the
 * plugin's cache success and failure events, and a finished interstitial caches the next and sends
 * MESSAGE_INTERSTITIAL_FINISHED. Rewarded-video callbacks are queued by showRewardedVideo and run
 * together, with one reward value, when the plugin reports a finished or completed video.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerChartBoostAndroid : BANNER 
{
	/// <summary>
	/// Location name passed to each interstitial cache, check and show call.
	/// </summary>
	static string interstitialLocation = "zhopa";

	bool bannerHidden = false;
	/// <summary>
	/// Set by the cache success event and cleared by the failure event; both availability checks
	/// require it.
	/// </summary>
	bool readyInterstitial = false;

	void OutDebug(object obj)
	{
	}

	void OutDebugWarning(object obj)
	{
	}

	public override void init(string app_id, string app_key)
	{
		ChartboostAndroid.init(app_id, app_key, true);
		
		inited = true;
	}

	public override bool isVisible() 
	{ 
		return !bannerHidden;
	}
	
	public override bool hasRewardedVideo()
	{ 
		// A cached video counts only after an interstitial has cached, since readyInterstitial is
		// required here too.
		if(inited && readyInterstitial && !bannerHidden)
		{
			return ChartboostAndroid.hasCachedRewardedVideo("None");
		}

		return false;
	}

	/// <summary>
	/// Callbacks waiting for the next video result; null when none are queued.
	/// </summary>
	List<System.Action<int>> onRewardedVideoComplete;
	public override void showRewardedVideo(System.Action<int> onComplete)
	{
		if(inited && !bannerHidden)
		{
			OutDebug("cha-cha-cha-cha-cha-cha   BannerChartBoostAndroid.showRewardedVideo");
			
			if(onComplete != null)
			{
				// Each show queues its callback, so two shows before a result both receive the
				// same reward.
				if(onRewardedVideoComplete == null) onRewardedVideoComplete = new List<System.Action<int>>();
				
				onRewardedVideoComplete.Add(onComplete);
			}

			// Shown even with a null callback; the result then only clears the queue.
			ChartboostAndroid.showRewardedVideo("None");
		}
	}

	public override void requestRewardedVideo()
	{
		if(inited && !bannerHidden)
		{
			ChartboostAndroid.cacheRewardedVideo("None");
		}
	}
	
	public override bool hasInterstitial()
	{ 
		if(inited && readyInterstitial && !bannerHidden)
		{
			return ChartboostAndroid.hasCachedInterstitial(interstitialLocation);
		}

		return false;
	}

	public override void showInterstitial()
	{
		if(inited && !bannerHidden)
		{
			OutDebug("cha-cha-cha-cha-cha-cha   BannerChartBoostAndroid.ShowInterstitial");

			ChartboostAndroid.showInterstitial(interstitialLocation);
		}
	}

	public override void requestInterstitial()
	{
		// Sets videoRequested, so after the first interstitial request BANNER.Update also keeps
		// caching rewarded videos every 10 s while visible.
		base.requestRewardedVideo();

		if(inited && !bannerHidden)
		{
			OutDebug("cha-cha-cha-cha-cha-cha   BANNERChartBoost CacheInterstitial");
			ChartboostAndroid.cacheInterstitial(interstitialLocation);
		}
	}
	
	public override void showBanner() 
	{
		// No visible banner exists; this only re-enables the ad calls.
		bannerHidden = false;
	}

	public override void hideBanner() 
	{
		bannerHidden = true;
	}


	void onRewardedVideoReport(int reward)
	{
		if(onRewardedVideoComplete != null)
		{
			for(int i=0; i<onRewardedVideoComplete.Count; i++)
			{
				System.Action<int> action = onRewardedVideoComplete[i];
				if(action != null) action.Invoke(reward);
			}
		}
		
		// Null entries are skipped above; dropping the list afterwards means a later event finds
		// nothing to call.
		onRewardedVideoComplete = null;
	}

	void OnEnable()
	{
		// Static plugin events are attached here and detached in OnDisable, so a disabled
		// component gets no callbacks.
		ChartboostAndroidManager.didCacheInterstitialEvent 		+= didCacheInterstitialEvent;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent 	+= didFailToLoadInterstitialEvent;
		ChartboostAndroidManager.didFinishInterstitialEvent 		+= didFinishInterstitialEvent;
		
		ChartboostAndroidManager.didCacheMoreAppsEvent 		+= didCacheMoreAppsEvent;
		ChartboostAndroidManager.didFailToCacheMoreAppsEvent 		+= didFailToLoadMoreAppsEvent;
		ChartboostAndroidManager.didFinishMoreAppsEvent 		+= didFinishMoreAppsEvent;
		
		
		// Rewarded Video Management
		ChartboostAndroidManager.didCacheRewardedVideoEvent += didCacheRewardedVideoEvent;
		ChartboostAndroidManager.didFailToLoadRewardedVideoEvent += didFailToLoadRewardedVideoEvent;
		ChartboostAndroidManager.didFinishRewardedVideoEvent += didFinishRewardedVideoEvent;
		ChartboostAndroidManager.didCompleteRewardedVideoEvent += didCompleteRewardedVideoEvent;
		
		
		ChartboostAndroidManager.didFailToLoadUrlEvent += didFailToLoadUrlEvent;
	}
	
	
	void OnDisable()
	{
		ChartboostAndroidManager.didCacheInterstitialEvent 		-= didCacheInterstitialEvent;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent 	-= didFailToLoadInterstitialEvent;
		ChartboostAndroidManager.didFinishInterstitialEvent 		-= didFinishInterstitialEvent;
		
		ChartboostAndroidManager.didCacheMoreAppsEvent 		-= didCacheMoreAppsEvent;
		ChartboostAndroidManager.didFailToCacheMoreAppsEvent 		-= didFailToLoadMoreAppsEvent;
		ChartboostAndroidManager.didFinishMoreAppsEvent 		-= didFinishMoreAppsEvent;
		
		
		// Rewarded Video Management
		ChartboostAndroidManager.didCacheRewardedVideoEvent -= didCacheRewardedVideoEvent;
		ChartboostAndroidManager.didFailToLoadRewardedVideoEvent -= didFailToLoadRewardedVideoEvent;
		ChartboostAndroidManager.didFinishRewardedVideoEvent -= didFinishRewardedVideoEvent;
		ChartboostAndroidManager.didCompleteRewardedVideoEvent -= didCompleteRewardedVideoEvent;
		
		
		ChartboostAndroidManager.didFailToLoadUrlEvent -= didFailToLoadUrlEvent;
	}

	
	void didFailToLoadMoreAppsEvent(string location, string error)
	{
		OutDebugWarning("cha-cha-cha-cha-cha-cha   didFailToLoadMoreAppsEvent: " + error);
	}

	void didCacheInterstitialEvent (string location)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didCacheInterstitialEvent ++ READY ++ : " + location + ", has=" + BANNER.HasInterstitial());
		Debug.LogWarning("didCacheInterstitial - success");
		
		lastInterstitialRequestTime = Time.time;
		// From now hasInterstitial asks the plugin about the cached ad instead of returning false.
		readyInterstitial = true;
	}
	
	void didFailToLoadInterstitialEvent (string location, string error)
	{
		OutDebugWarning("cha-cha-cha-cha-cha-cha  didFailToLoadInterstitialEvent: -- FAILED CACHE -- " + location + " error=" + error);
		Debug.LogWarning("didFailToCacheInterstitial - fail");
		
		// A failure stamps the time and clears readiness, so BANNER.Update retries the cache after
		// 10 s.
		lastInterstitialRequestTime = Time.time;
		readyInterstitial = false;
	}
	
	void didCacheMoreAppsEvent(string location)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didCacheMoreAppsEvent");
	}
	
	void didFinishInterstitialEvent(string location, string reason)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didFinishInterstitialEvent: " + location + " reason=" + reason);
			
		lastInterstitialRequestTime = Time.time;
		// Caches the next interstitial right away, then notifies this GameObject's components by
		// SendMessage.
		requestInterstitial();
		SendMessage(MESSAGE_INTERSTITIAL_FINISHED);
	}
	
	void didCloseMoreAppsEvent()
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didCloseMoreAppsEvent");
	}
	
	void didFinishMoreAppsEvent(string location, string reason)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didFinishMoreAppsEvent: " + reason);
	}
	

	void didCacheRewardedVideoEvent(string location)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didCacheRewardedVideoEvent: " + location);
		Debug.LogWarning("didCacheRewardedVideoEvent - success");
	}

	void didFailToLoadRewardedVideoEvent(string location, string error)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didFailToLoadRewardedVideoEvent: " + location);
	}

	void didFinishRewardedVideoEvent(string location, string reason)
	{
			OutDebug("cha-cha-cha-cha-cha-cha   didFinishRewardedVideoEvent. Location: " 
						+ location + ", reason: " + reason);

		// Reports a reward of 0; whichever of this and the completion event arrives first delivers
		// its value to the queued callbacks.
		onRewardedVideoReport(0);
	}

	void didCompleteRewardedVideoEvent(int reward)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didCompleteRewardedVideoEvent. Reward: " + reward);
		// Passes the plugin's reward to the queued callbacks, unless the finish event already
		// emptied the queue.
		onRewardedVideoReport(reward);
	}
	
	void didShowInterstitialEvent(string location)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didShowInterstitialEvent: " + location);
	}
	
	void didShowMoreAppsEvent()
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didShowMoreAppsEvent");
	}
	
	void didFailToLoadUrlEvent(string url)
	{
		OutDebug("cha-cha-cha-cha-cha-cha   didFailToLoadUrlEvent: " + url);
	}
}
