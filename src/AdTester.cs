/*
 * Drives manual ad tests: each public button method picks an ad type and preloads it through
 * AdManager.Main. On a successful preload the ad is shown, and every callback is logged to the
 * developer console.
 */
using Cydalor.Core.Ads;
using UnityEngine;

public class AdTester : MonoBehaviour
{
	public void TestAdInterstitial()
	{
		TestAd(AdTypes.Interstitial);
	}
	public void TestAdBoot()
	{
		TestAd(AdTypes.Boot);
	}
	public void TestAdContinue()
	{
		TestAd(AdTypes.ContinueGame);
	}
	public void TestAdReward()
	{
		TestAd(AdTypes.RewardVideo);
	}

	// Use this for initialization
	void Start ()
	{
		Debug.developerConsoleVisible = true;		
		Debug.Log("Ad Tester Running");
	}
	
	public void TestAd(AdTypes adType)
	{
		Debug.developerConsoleVisible = true;
		// Clearing the console first keeps each test's log separate; both lambdas capture adType
		// so the handlers know which ad they belong to.
		Debug.ClearDeveloperConsole();
		Debug.LogFormat("Testing ad: {0}", adType);
		Debug.Log("Preloading");
		AdManager.Main.PreloadAd(adType, () =>
		{
			HandlePreloadComplete(adType);
		}, 
			() =>
			{
				HandlePreloadFail(adType);
			});
	}

	void HandlePreloadComplete(AdTypes adType)
	{
		Debug.Log("Preload Complete, showing ad");
		// The lambdas are passed in this order: displayed, closed with a received flag,
		// unavailable, then reward.
		AdManager.Main.ShowAd(adType, () =>
		{
			Debug.Log("Ad Displayed");
		}, (received, adParams) =>
		{
			Debug.LogFormat("Ad closed. Recieved: {0}", received);
		}, () =>
		{
			Debug.Log("Ad Unavailable");
		}, 
		(adParams) =>
		{
			Debug.Log("Ad Reward Recieved");
		}
		);
	}

	void HandlePreloadFail(AdTypes adType)
	{
		Debug.LogError("Ad preload failed");
	}
}
