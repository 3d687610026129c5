/*
 * Drives app startup by running the splash screens alongside a chain of initialization steps:
 * config download, platform setup and social sign-in, then the player config load, then purchasing
 * and ads set up together. The Game scene loads once every required flag is set. Each completion
 * path, success or failure, sets its flag and calls AttemptToEnterGame, so whichever step finishes
 * last triggers the scene change. Player-config completion goes through an action queue that
 * Update flushes every frame, so InitPhase2 starts from Update rather than inside the load
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.UI;
using Cydalor.Core.Ads;

public class LoadingFlow : AppFlow
{
	/// <summary>
	/// Readiness flags, each set by its own completion path and read together by
	/// AttemptToEnterGame.
	/// </summary>
	bool adsInitialized = false;
	bool splashScreenFinished = false;
	bool purchasingInitialized = false;
	bool playerConfigInitialized = false;
	bool socialGameServicesInitialized = false;
	/// <summary>
	/// Holds work deferred from callbacks until the next Update flush.
	/// </summary>
	ActionQueue _actionQueue = new ActionQueue();

	protected override void Start()
	{
		base.Start();
		
		Logger.Log("[LoadingFlow] Beginning Loading Flow");

        // Started by name, so StopCoroutine with the same string can stop it; it runs alongside
        // InitPhase1, so the splash screens show while loading continues.
        StartCoroutine("_StartSplashScreens");

		StartCoroutine(InitPhase1());
	}

    protected override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

		// Runs actions queued since the last frame, including the step that starts InitPhase2.
		_actionQueue.Flush();
    }

	IEnumerator InitPhase1()
	{
		Debug.LogFormat("Init Phase 1");

		yield return new WaitForSeconds(.5f);

        AppConfig.Initialize("Config/Config");
		// Waits for the download to finish before the config values below are read.
		yield return StartCoroutine(AppConfig.DownloadConfig());
		
		// The platform is only asked about trial mode when config enables it, and the default
		// false means a missing key leaves trial off.
		if (AppConfig.Get<bool>("General.TrialModeEnabled", false))
		{
			BuildConfig.SetIsTrial(Platform.Main.IsTrialMode());
		}
		else
		{
			BuildConfig.SetIsTrial(false);
        }

        Platform.Init();

		// Initialize SGS.
		SingletonBehaviour<SocialGameServices>.Create();
		SingletonBehaviour<SocialGameServices>.Main.Init();

		// Any nonzero stored value passes true as the second argument to SignIn.
		bool silentlyLogin = (PlayerPrefs.GetInt("RequestedUserSignIn", 0) != 0);

		SingletonBehaviour<SocialGameServices>.Main.SignIn((success) => {
			Debug.LogFormat("Sign in success: {0}", success);
			// Set whether or not sign-in succeeded, so a failed sign-in still lets loading
			// continue.
			socialGameServicesInitialized = true;

			PlayerConfig.LoadComplete += () => {
				_actionQueue.QueueAction(() => {
					// Clearing the handler keeps a later LoadComplete from running InitPhase2
					// again.
					PlayerConfig.LoadComplete = null;
					playerConfigInitialized = true;
					InitPhase2();
				});
			};

			// Called after the handler is attached so its completion is not missed.
			PlayerConfig.Load();

		}, silentlyLogin);
	}

	void InitPhase2()
	{
		SingletonMonoBehaviour<PurchaseManager>.Create();

        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerInitialized += PurchaseManagerInitialized;
		SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerFailedToInitialize += PurchaseManagerInitializeFailed;
        SingletonMonoBehaviour<PurchaseManager>.Main.Init();

		// Create and initialize ONLY the MOBILE ADS ADAPTER. We can have different adapters for different platforms later.
		SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.RegisterAdProvider(new AdMobAdProvider(), "AdMob");

		SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Create();
        // Every outcome marks ads ready: ads disabled, boot preload success or failure, or init
        // failure. So ads can't block entry once any callback fires.
        SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.Init(() =>
        {
			// check equivalent flag in playerConfig
			if (PlayerConfig.Get<bool>("AdsEnabled", true))
			{
				// The interstitial preload is not awaited; only the boot ad's result gates entry.
				SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.PreloadAd(AdTypes.Interstitial);

				SingletonBehaviour<Cydalor.Core.Ads.AdManager>.Main.PreloadAd(AdTypes.Boot, () =>
                {
					adsInitialized = true;

                    AttemptToEnterGame();
					
                }, () =>
                {
					adsInitialized = true;

                    AttemptToEnterGame();
                });
			}
			else
			{
				adsInitialized = true;

				AttemptToEnterGame();
			}
			
        }, () =>
        {
            adsInitialized = true;

            AttemptToEnterGame();
        });
    }

	void PurchaseManagerInitialized()
    {
		// unsubscribe from purchase manager
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerInitialized -= PurchaseManagerInitialized;
		SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerFailedToInitialize -= PurchaseManagerInitializeFailed;
		
		// register purchase handlers
		RegisterPurchaseHandlers();

		purchasingInitialized = true;

		AttemptToEnterGame();
    }

    void PurchaseManagerInitializeFailed()
    {
        // unsubscribe from purchase manager
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerInitialized -= PurchaseManagerInitialized;
        SingletonMonoBehaviour<PurchaseManager>.Main.purchaseManagerFailedToInitialize -= PurchaseManagerInitializeFailed;

        // A failed store setup still marks purchasing ready, so the game loads without purchase
        // handlers registered.
        purchasingInitialized = true;

        AttemptToEnterGame();
    }

	void RegisterPurchaseHandlers()
	{
        SingletonMonoBehaviour<PurchaseManager>.Main.RegisterPurchaseHandler(new RemoveAdsHandler(), "RemoveAdsHandler");
		SingletonMonoBehaviour<PurchaseManager>.Main.RegisterPurchaseHandler(new PurchasePlayerHandler(), "PurchasePlayerHandler");
		SingletonMonoBehaviour<PurchaseManager>.Main.RegisterPurchaseHandler(new PurchaseThemeHandler(), "PurchaseThemeHandler");
	}

	IEnumerator _StartSplashScreens()
	{
		yield return StartCoroutine(SplashScreenManager.Main.RunSplashScreens());

		// Stopdown all splash screens, it's important to do so if the order of the splash screens could change, which is the case, because of the missing splashscreens
		// In general it doesn't hurt though even if we do it like this.
		SplashScreenManager.Main.StopAll();

		splashScreenFinished = true;

		AttemptToEnterGame();
	}

	void AttemptToEnterGame()
	{
        // Placeholder {2} is never used, so the literal false argument is skipped and the
        // remaining values line up with their labels.
        Logger.Log(string.Format("Attempting to enter game: splashScreenFinished[{0}] purchasingInitialized[{1}] adsInitialized[{3}] playerConfigInitialized[{4}] socialGameServicesInitialized[{5}]", splashScreenFinished, purchasingInitialized, false, adsInitialized, playerConfigInitialized, socialGameServicesInitialized));

        // socialGameServicesInitialized is not checked here, but playerConfigInitialized only
        // becomes true inside the sign-in callback, which sets it first.
        if (splashScreenFinished && purchasingInitialized && adsInitialized && playerConfigInitialized)
		{
			// The count defaults to 0 when absent, so the first entry stores 1.
			var appBootCount = PlayerConfig.Get<int>("AppBootCount", 0);

			appBootCount++;

			PlayerConfig.Set<int>("AppBootCount", appBootCount);

			SingletonBehaviour<SceneManager>.Main.GoToScene("Game");
        }
	}
}
