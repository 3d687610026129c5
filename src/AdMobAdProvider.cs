/*
 * Connects the Google Mobile Ads plugin to the ad manager's provider contract, using Android ad
 * unit IDs read from AppConfig. Init checks the banner and interstitial IDs, starts the
 * admob.Admob plugin, reports the outcome, and then hooks the shared RewardBasedVideoAd singleton
 * so its events are forwarded to the manager. Boot and Interstitial types get a new InterstitialAd
 * per preload, and that ad reports the preload token captured when it was created. RewardVideo and
 * ContinueGame share one video object, so its events report whatever token currentRequestToken
 * holds when they fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobAdProvider : Cydalor.Core.Ads.AdProvider
{
	

	/// <summary>
	/// Set only after both IDs are found; IsAvailable returns it, and while it is false
	/// AdManager.GetAdProvider returns null for this provider.
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// The member names equal the adReward and adContinue strings, which lets IsPreloaded compare
	/// currentReward.ToString() directly with the requested type.
	/// </summary>
	private enum RewardType
	{
		RewardVideo = 0,
		ContinueGame = 1
	}
	const string adBoot = "Boot";
	const string adInterstitial = "Interstitial";
	const string adReward = "RewardVideo";
	const string adContinue = "ContinueGame";
		
	/// <summary>
	/// Records which rewarded type the shared video object was last preloaded for.
	/// </summary>
	private RewardType currentReward;
	
	
	private InterstitialAd interstitialAd = null;
	private RewardBasedVideoAd rewardAd = null;
	private bool rewardRecieved = false;
	
	
	/// <summary>
	/// Token reported by every rewarded-video event and by interstitial open and close.
	/// PreloadRewardedVideo sets it to the preload token and HandleAdRequest replaces it with the
	/// show token.
	/// </summary>
	private string currentRequestToken = null;
	private Dictionary<string, object> currentRequestParams = null;

	public override void Init()
	{
		string bannerID = AppConfig.Get("Ads.Providers.AdMob.Android.BannerID", string.Empty);
		string interstitialID = AppConfig.Get("Ads.Providers.AdMob.Android.InterstitialAd", string.Empty);
		
		if(string.IsNullOrEmpty(bannerID) || string.IsNullOrEmpty(interstitialID))
		{
			Logger.Err(string.Format("AdMob failed to initialize. banner:{0}, interstitial:{1}",bannerID, interstitialID));
			initFailedDelegate(this);
			return;
		}

		admob.Admob.Instance().initAdmob(bannerID, interstitialID);
		isInit = true;
		initCompleteDelegate(this);
		
		// The rewarded-video handlers are attached to the singleton each time Init gets past the
		// ID check.
		rewardAd = RewardBasedVideoAd.Instance;
		rewardAd.OnAdLoaded += (object sender, System.EventArgs args) =>
		{
			adPreloadSucceededDelegate(currentRequestToken);
		};
		rewardAd.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
		{
			adPreloadFailedDelegate(currentRequestToken);
		};
		rewardAd.OnAdRewarded += (object sender, Reward reward) => 
		{
			Logger.Log("AdMob received reward");
			// The flag is set after the manager is notified, so the OnAdClosed handler can report
			// whether a reward came in since the last show.
			adRewardReceievedDelegate(currentRequestToken, currentRequestParams);
			rewardRecieved = true;
		};
		
		rewardAd.OnAdOpening += (object sender, System.EventArgs args) =>
		{
		   adDisplayedDelegate(currentRequestToken);
		};
		
		rewardAd.OnAdClosed += (object sender, System.EventArgs args) =>
		{
			Logger.Log("AdMob close reward " + rewardRecieved);
			// Passes whether a reward arrived during this showing, then clears the flag for the
			// next one.
			adClosedDelegate(currentRequestToken, rewardRecieved, null);
			rewardRecieved = false;
		};
	}
	
	public override bool IsAvailable()
	{
		return isInit;
	}
	

	/// <summary>
	/// A type outside the four constants matches no case, so neither preload delegate fires for its
	/// token.
	/// </summary>
	public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
	{
		switch(adType)
		{
		case adBoot:
		case adInterstitial:
			PreloadInterstitial(preloadRequestToken, adType);
			break;
		case adReward:
		case adContinue:
			PreloadRewardedVideo(preloadRequestToken, adType);
			break;
		}

	}
	
	private GoogleMobileAds.Api.AdRequest GetAdRequest()
	{
		AdRequest.Builder builder = new AdRequest.Builder();
		return builder.Build();
	}
	
	private void PreloadInterstitial(string preloadRequestToken, string adType)
	{
		string platform = "Android";
		// Boot reads the HouseAd unit; Interstitial reads InterstitialAd. For example, Boot
		// resolves to the key "Ads.Providers.AdMob.Android.HouseAd".
		string adID = adType.Equals(adBoot) ? "HouseAd" : "InterstitialAd";
		string appPath = string.Format("Ads.Providers.AdMob.{0}.{1}", platform, adID);
		
		string id = AppConfig.Get(appPath, string.Empty);
		if(string.IsNullOrEmpty(id))
		{
			adPreloadFailedDelegate(preloadRequestToken);
			return;
		}
		
		Logger.Log("Preload Interstital id: " + id);
		// Each preload replaces the previous interstitial, and the handlers below capture this
		// call's token rather than the shared field.
		interstitialAd = new InterstitialAd(id);
		interstitialAd.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
		{
			adPreloadFailedDelegate(preloadRequestToken);
		};
		interstitialAd.OnAdLoaded += (object sender, System.EventArgs args) =>
		{
			adPreloadSucceededDelegate(preloadRequestToken);
		};

		interstitialAd.LoadAd(GetAdRequest());
	}

	private void PreloadRewardedVideo(string preloadRequestToken, string adType)
	{
		// Any type other than RewardVideo is recorded as ContinueGame, which selects the
		// ContinueAd unit.
		currentReward = adType == adReward ? RewardType.RewardVideo : RewardType.ContinueGame;
		string platform = "Android";
		
		string adID = currentReward == RewardType.RewardVideo ? "RewardAd" : "ContinueAd";
		string appPath = string.Format("Ads.Providers.AdMob.{0}.{1}", platform, adID);
		
		string id = AppConfig.Get(appPath, string.Empty);
		if(string.IsNullOrEmpty(id))
		{
			adPreloadFailedDelegate(preloadRequestToken);
			return;
		}
		
		Logger.Log("Preload Reward id: " + id);
		// Must be set before LoadAd, because the load handlers attached in Init report this field.
		currentRequestToken = preloadRequestToken;
		rewardAd.LoadAd(GetAdRequest(), id);
	}
	
	public override bool IsPreloaded(string adType)
	{
		switch(adType)
		{
		case adBoot:
		case adInterstitial:
			return interstitialAd != null && interstitialAd.IsLoaded();
		case adReward:
		case adContinue:
			bool isPreloaded = rewardAd != null && rewardAd.IsLoaded();
			if(isPreloaded)
			{
				// Example: after preloading ContinueGame, a loaded video gives true for
				// "ContinueGame" but false for "RewardVideo".
				isPreloaded &= currentReward.ToString().Equals(adType);
				
			}
			return isPreloaded;
		}
		return false;
	}
	
	public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
	{
		// From here on, rewarded and interstitial events report this show token instead of the
		// preload token.
		currentRequestToken = requestToken;
		currentRequestParams = adRequestParams;

		bool success = false;
		
		switch(adType)
		{
		case adBoot:
		case adInterstitial:
			if(interstitialAd != null && interstitialAd.IsLoaded())
			{	
				// These handlers read currentRequestToken when the event fires, not when they are
				// attached.
				interstitialAd.OnAdOpening += (object sender, System.EventArgs args) =>
				{
				    adDisplayedDelegate(currentRequestToken);
				};
				
				interstitialAd.OnAdClosed += (object sender, System.EventArgs args) =>
				{
					adClosedDelegate(currentRequestToken, false, null);
				};
				
				interstitialAd.Show();
				success = true;
			}
			break;
		case adReward:
		case adContinue:
			if(IsPreloaded(adType))
			{
				rewardRecieved = false;
				rewardAd.Show();
				success = true;
			}
			break;
		}
		
		// Unknown types and ads that are not loaded both end here, and the manager gets the
		// unavailable callback synchronously.
		if(!success)
			adUnavailableDelegate(currentRequestToken);
	}
}
