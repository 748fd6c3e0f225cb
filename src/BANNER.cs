/*
 * Static front end for ads: InitAdMob and InitChartBoost each attach one component to ROOT, an
 * AdMob banner provider and a ChartBoost provider for interstitials and rewarded video, and the
 * static calls forward to them after null checks. RequiredInterstitial and RequiredRewardedVideo
 * count calls and return true once a threshold is met and an ad is cached; the Show calls reset
 * those counts. Each provider instance also runs Update, which refreshes the banner on rotation,
 * retries a pending banner request every 7 s, and re-requests missing interstitials and requested
 * videos every 10 s while ads are visible.
 */
using UnityEngine;

public class BANNER : ObjBase 
{	
	public const string MESSAGE_INTERSTITIAL_FINISHED = "MESSAGE_INTERSTITIAL_FINISHED";

	const string id_AdMob					= "YOUR_ADMOB_PUBLISHER_ID";
	const string id_Android_banner	 		= "YOUR_ADMOB_ANDROID_BANNER_ID";
	const string id_Android_interstitial	= null;

	const string id_iOS_banner				= "YOUR_ADMOB_IOS_BANNER_ID";
	const string id_iOS_interstitial		= null;

	const string id_Android_ChartBoost		= "YOUR_CHARTBOOST_ANDROID_APP_ID";
	const string id_Android_ChartBoostKey	= "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE";

	const string id_iOS_ChartBoost			= "YOUR_CHARTBOOST_IOS_APP_ID";
	const string id_iOS_ChartBoostKey		= "YOUR_CHARTBOOST_IOS_APP_SIGNATURE";

	const string id_Amazon 					= null;
	const string id_Amazon_ChartBoost		= null;
	const string id_Amazon_ChartBoostKey	= null;
	
	
	/// <summary>
	/// Each is created at most once by the Init methods; until then the static checks return false
	/// or zero and the show and close calls do nothing.
	/// </summary>
	public static BANNER provider;
	public static BANNER providerInterstitial;
	
	/// <summary>
	/// Time of the last banner request, or -1 to stop Update from re-requesting the banner.
	/// </summary>
	protected float lastRequestTime = -1;
	static int countRound;
	public static int maxRounds = 2;
	static int countRoundVideo;
	public static int maxRoundsVideo = 2;
	
	protected bool inited = false;
	public bool videoRequested = false;
	
	protected float bannerW, bannerH;
	protected float lastInterstitialRequestTime = 0;
	protected float lastVideoRequestTime = 0;
	
	public enum AlignType {BOTTOM, TOP, CENTER, CUSTOM}
	public enum Orientation {PORTRAIT, LANDSCAPE}

	public static void Init()
	{
		InitAdMob();
		InitChartBoost();
	}
	
	public static void InitAdMob()
	{
		if(provider == null)
		{
			provider = ROOT.AddComponent<BannerAdmobAndroid>();
			provider.init(id_AdMob, id_Android_banner, null, AlignType.BOTTOM);
		}
	}

	public static void InitChartBoost()
	{
		if(providerInterstitial == null)
		{
			providerInterstitial = ROOT.AddComponent<BannerChartBoostAndroid>();
			providerInterstitial.init(id_Android_ChartBoost, id_Android_ChartBoostKey);
		}
	}
	
	public static Vector2 getSize()
	{
		if(provider != null) 
			return provider.bannerSize();
		else
			return Vector2.zero;
	}

	
	public static void Create()
	{
		CreateAdMob();
		CreateChartBoost();
	}
	public static void CreateAdMob()
	{
		if(provider != null)
		{
			provider.showBanner();
		}
		else
		{
			InitAdMob();
			
			if(provider != null)
				provider.showBanner();
		}
	}
	
	public static void CreateChartBoost()
	{	
		if(providerInterstitial == null)
		{
			InitChartBoost();
		}
	}

	public static void Close()
	{
		if(provider != null) 
			provider.hideBanner();
	
		if(providerInterstitial != null) 
			providerInterstitial.hideBanner();
	}
	
	
	public static bool HasRewardedVideo()
	{
		if(providerInterstitial != null) 
			return providerInterstitial.hasRewardedVideo();
		
		return false;
	}
	
	public static void RequestRewardedVideo()
	{
		// Init runs first so a request works even before Create; videoRequested then makes this
		// provider's Update keep re-caching the video every 10 s.
		Init();

		if(providerInterstitial != null)
		{
			providerInterstitial.videoRequested = true;
			providerInterstitial.requestRewardedVideo();
		}
	}
	
	public static void ShowRewardedVideo(System.Action<int> onComplete)
	{
		if(providerInterstitial != null)
		{
			providerInterstitial.showRewardedVideo(onComplete);

			countRoundVideo = 0;
		}
	}

	public static bool RequiredRewardedVideo()
	{
		countRoundVideo ++;
		
		// Example with maxRoundsVideo 2: the first call leaves the count at 1 and returns false;
		// the second returns true only if a video is cached, otherwise the count keeps rising and
		// the next call with a cached video returns true.
		if(countRoundVideo >= maxRoundsVideo && HasRewardedVideo())
		{
			countRoundVideo = 0;
			return true;
		}
		
		return false;
	}


	public static bool HasInterstitial()
	{
		if(providerInterstitial != null) 
			return providerInterstitial.hasInterstitial();
		
		return false;
	}
	
	public static void RequestInterstitial()
	{
		Init();

		if(providerInterstitial != null)
		{
			providerInterstitial.requestInterstitial();
		}
	}
	
	public static void ShowInterstitial()
	{
		if(providerInterstitial != null)
		{
			providerInterstitial.showInterstitial();
			
			countRound = 0;
		}
	}

	public static bool RequiredInterstitial()
	{
		countRound ++;
		
		// Same counting as RequiredRewardedVideo; ShowInterstitial also resets the count, so calls
		// made before a shown ad don't carry over.
		if(countRound >= maxRounds && HasInterstitial())
		{
			countRound = 0;
			return true;
		}
		
		return false;
	}

	public static bool IsVisible()
	{
		// The AdMob banner's visibility takes priority; the ChartBoost state is used only when no
		// AdMob provider exists.
		if(provider != null)
		{
			return provider.isVisible();
		}
		else if(providerInterstitial != null)
		{
			return providerInterstitial.isVisible();
		}

		return false;
	}


	DeviceOrientation orient;
	void Update()
	{
	    if (isVisible())
	    {
	        DeviceOrientation newOrient = Input.deviceOrientation;
		           
	        // Unknown, FaceUp and FaceDown are skipped so laying the device flat doesn't reload
	        // the banner; orient starts at the enum default, so the first valid reading refreshes
	        // once.
	        if (newOrient != orient && newOrient != DeviceOrientation.Unknown &&
	            newOrient != DeviceOrientation.FaceUp && newOrient !=  DeviceOrientation.FaceDown)
	        {
	            refreshAd();
	            orient = Input.deviceOrientation;
	        }  
		}

		// Retries every 7 s while a request is pending; the AdMob subclass sets -1 once an ad
		// arrives or the banner is hidden.
		if(lastRequestTime >= 0 && Time.time - lastRequestTime > 7)
		{
			lastRequestTime = Time.time;
			refreshAd();
		}
		
		// Uses the static IsVisible, so the ChartBoost component's requests follow the AdMob
		// banner's visibility whenever an AdMob provider exists.
		if(IsVisible())
		{
			if(!hasInterstitial() && Time.time - lastInterstitialRequestTime > 10)
			{
				requestInterstitial();
				lastInterstitialRequestTime = Time.time;
			}
			
			if(videoRequested && !hasRewardedVideo() && Time.time - lastVideoRequestTime > 10)
			{
				requestRewardedVideo();
				lastVideoRequestTime = Time.time;
			}
		}
	}
	
	public virtual void init(string publisher_id, string banner_id, string interstitial_id, AlignType align) { }
	public virtual void init(string app_id, string app_key){}

	public virtual void showBanner() { }
	public virtual void hideBanner() { }
	
	public virtual void requestInterstitial(){}
	public virtual void showInterstitial(){}
	public virtual bool hasInterstitial() { return false;}

	/// <summary>
	/// The base version only flags the request so Update starts its 10 s video polling.
	/// </summary>
	public virtual void requestRewardedVideo()
	{ 
		videoRequested = true;
	}

	public virtual void showRewardedVideo(System.Action<int> onComplete)
	{
	}

	public virtual bool hasRewardedVideo()
	{ 
		return false;
	}

	public virtual bool isVisible() 
	{
		return true;
	}
	
	/// <summary>
	/// Zero until a subclass fills bannerW and bannerH.
	/// </summary>
	public Vector2 bannerSize()
	{
		return new Vector2(bannerW, bannerH);
	}
	
	public virtual void refreshAd(){}
}
