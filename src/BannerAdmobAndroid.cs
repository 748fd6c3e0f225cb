/*
 * Drives the AdMob plugin for one banner and an optional interstitial. showBanner creates a smart
 * banner on its first call, at the bottom or at the top for AlignType.TOP, and afterwards asks the
 * plugin to refresh; it stamps lastRequestTime so BANNER.Update retries every 7 s until
 * receivedAdEvent sets it to -1. A failed load clears visible so the next retry recreates the
 * banner. Interstitial calls act only when an interstitial id was given, and closing or leaving an
 * interstitial requests the next one and sends MESSAGE_INTERSTITIAL_FINISHED to this GameObject.
 */
using UnityEngine;

public class BannerAdmobAndroid : BANNER 
{
	AlignType align;
	string interstitial_id;
	string banner_id;
	/// <summary>
	/// True between a create call and hideBanner or a load failure; decides whether showBanner
	/// creates or refreshes.
	/// </summary>
	bool visible;
	
	void OutDebug(object obj)
	{
	}

	void OutDebugWarning(object obj)
	{
	}
	
	/// <summary>
	/// Only stores the values; nothing reaches the plugin until showBanner.
	/// </summary>
	public override void init(string publisher_id, string banner_id, string interstitial_id, AlignType align) 
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.init --- IOS BANNER INIT");

		this.align = align;
		this.interstitial_id = interstitial_id;
		this.banner_id = banner_id;
		inited = true;
	}
	
	/// <summary>
	/// Scale factor for the banner height; at 247.245 dpi it is 1.5, and a dpi of 0 gives 0.
	/// </summary>
	static float densityAndroid()
	{
		return Screen.dpi / 164.83f;
	}

	/// <summary>
	/// 32 when the screen is wider than tall, else 90, before density scaling.
	/// </summary>
	static float getBannerH(int screenWidth)
	{
		if(Screen.width > Screen.height) return 32;
		return 90;
	}

	/// <summary>
	/// Example: 720 px wide at 329.66 dpi in portrait gives 720 by 180.
	/// </summary>
	void calcBannerSize()
	{
		float scale = densityAndroid();
		
		bannerW = Screen.width;
		bannerH = getBannerH(Screen.width);
		
		bannerH *= scale;
	}
	
	public override void showBanner() 
	{
		// Stamped on every call, including refreshes from Update, so the next retry is at least 7
		// s later.
		lastRequestTime = Time.time;

		if(!visible)
		{
			// Recomputed on each creation so getSize follows rotation and screen changes.
			calcBannerSize();

			AdMobAdPlacement pos = AdMobAdPlacement.BottomCenter;
			if(align == AlignType.TOP) pos = AdMobAdPlacement.TopCenter;

			AdMobAndroid.createBanner(banner_id, AdMobAndroidAd.smartBanner, pos);
			visible = true;
		}
		else
		{
			AdMobAndroid.refreshAd();
		}

		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.showBanner...");
	}

	public override void hideBanner() 
	{	
		// -1 stops BANNER.Update from recreating a banner the caller hid.
		lastRequestTime = -1;
		if(visible)
		{
			AdMobAndroid.destroyBanner();
			visible = false;
			OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.hideBanner - BANNER OFF");
		}
	}

	public override void refreshAd() 
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.refreshAd");
		showBanner();
	}
	
	public override void requestInterstitial()
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.requestInterstitial");
		
		// Stamped even without an id, so the 10 s throttle in BANNER.Update still applies.
		lastInterstitialRequestTime = Time.time;
		
		// InitAdMob passes a null id, so through that path no interstitial is loaded or shown.
		if(interstitial_id != null)
		{
			AdMobAndroid.requestInterstital(interstitial_id);
		}
	}

	public override void showInterstitial()
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.showInterstitial");

		if(interstitial_id != null)
		{
			AdMobAndroid.displayInterstital();		
		}
	}
	
	public override bool hasInterstitial()
	{
		if(interstitial_id != null)
		{
			return AdMobAndroid.isInterstitalReady();
		}

		return false;
	}

	public override bool isVisible()
	{
		return visible;
	}


#region 
	/// <summary>
	/// Plugin events are static, so handlers are attached while enabled and detached in OnDisable
	/// to stop calls into a disabled or destroyed component.
	/// </summary>
	void OnEnable()
	{
		AdMobAndroidManager.dismissingScreenEvent 				+= dismissingScreenEvent;
		AdMobAndroidManager.failedToReceiveAdEvent 				+= failedToReceiveAdEvent;
		AdMobAndroidManager.leavingApplicationEvent 			+= leavingApplicationEvent;
		AdMobAndroidManager.presentingScreenEvent 				+= presentingScreenEvent;
		AdMobAndroidManager.receivedAdEvent 					+= receivedAdEvent;
		AdMobAndroidManager.interstitialDismissingScreenEvent 	+= interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent 	+= interstitialFailedToReceiveAdEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent += interstitialLeavingApplicationEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent 	+= interstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialReceivedAdEvent 		+= interstitialReceivedAdEvent;
	}
	
	
	void OnDisable()
	{
		AdMobAndroidManager.dismissingScreenEvent 				-= dismissingScreenEvent;
		AdMobAndroidManager.failedToReceiveAdEvent 				-= failedToReceiveAdEvent;
		AdMobAndroidManager.leavingApplicationEvent 			-= leavingApplicationEvent;
		AdMobAndroidManager.presentingScreenEvent 				-= presentingScreenEvent;
		AdMobAndroidManager.receivedAdEvent 					-= receivedAdEvent;
		AdMobAndroidManager.interstitialDismissingScreenEvent 	-= interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent 	-= interstitialFailedToReceiveAdEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent -= interstitialLeavingApplicationEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent 	-= interstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialReceivedAdEvent 		-= interstitialReceivedAdEvent;
	}

	// banner
	void receivedAdEvent()								
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.receivedAdEvent ++ RECEIVED ++"); 

		// Passes false to the plugin's hideBanner for the loaded banner; -1 ends the 7 s retry
		// loop.
		AdMobAndroid.hideBanner(false);
		lastRequestTime = -1;
	}
	
	void failedToReceiveAdEvent(string error)			
	{
		OutDebugWarning("ad-ad-ad-ad-ad BannerAdmobAndroid.failedToReceiveAdEvent -- FAILED RECEIVE -- error=" + error);

		// Clearing visible makes the next showBanner call create the banner again; the time stamp
		// schedules that retry after 7 s in BANNER.Update.
		visible = false;
		lastRequestTime = Time.time;
	}

	void dismissingScreenEvent()						
	{ 
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.dismissingScreenEvent");
	}
	
	void leavingApplicationEvent()						
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.leavingApplicationEvent");
	}
	
	void presentingScreenEvent()						
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.presentingScreenEvent");
	}


	// interstitial
	void interstitialDismissingScreenEvent()			
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.interstitialDismissingScreenEvent");
		
		// Loads the next interstitial at once; SendMessage with default options reports an error
		// if nothing on this GameObject handles the message.
		requestInterstitial();
		
		SendMessage(MESSAGE_INTERSTITIAL_FINISHED);
	}

	void interstitialLeavingApplicationEvent()
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.interstitialLeavingApplicationEvent");
		
		requestInterstitial();
		
		SendMessage(MESSAGE_INTERSTITIAL_FINISHED);
	}

	void interstitialPresentingScreenEvent()			
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.interstitialPresentingScreenEvent");
	}

	void interstitialReceivedAdEvent()					
	{
		OutDebug("ad-ad-ad-ad-ad BannerAdmobAndroid.interstitialDidReceiveAdEvent: success");
	}

	void interstitialFailedToReceiveAdEvent(string error)
	{
		OutDebugWarning("ad-ad-ad-ad-ad BannerAdmobAndroid.interstitialFailedToReceiveAdEvent: fail " + error);
		
		// Pushes the next automatic retry in BANNER.Update to at least 10 s away.
		lastInterstitialRequestTime = Time.time;
	}
#endregion
}
