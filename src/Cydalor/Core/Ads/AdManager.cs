/*
 * Coordinates registered ad providers and turns provider events keyed by request tokens into the
 * caller's callbacks. Init starts every registered provider and counts the results until all have
 * reported back. PreloadAd and ShowAd resolve the ad type to a provider, store the request under a
 * fresh GUID token, and hand that token to the provider. Provider callbacks look the token up,
 * queue the caller's delegate on mActionQueue, and remove the request once it is final. LateUpdate
 * flushes the queue. Rewarded closes can be held for up to two seconds so that a late reward
 * callback is counted first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core;
using UnityEngine;







namespace Cydalor.Core.Ads
{
    public class AdManager : SingletonBehaviour<AdManager>
    {
        /// <summary>
        /// Show requests in progress, keyed by GUID token. An entry is removed on unavailable or on
        /// a close that is not deferred.
        /// </summary>
        private Dictionary<string, AdRequest>		mAdRequests					= new Dictionary<string, AdRequest>();
        /// <summary>
        /// Preload requests in progress, keyed by GUID token. An entry is removed on the first
        /// success or failure reported for its token.
        /// </summary>
        private Dictionary<string, AdPreloadRequest> mAdPreloadRequests			= new Dictionary<string, AdPreloadRequest>();
        private Dictionary<string, AdProvider>		mAdProviders				= new Dictionary<string, AdProvider>();
        /// <summary>
        /// Provider keys in registration order. Only RegisterAdProvider and UnregisterAdProvider
        /// change this list.
        /// </summary>
        private List<string>						mProviderKeyPriorities		= new List<string>();
		
        private Dictionary<string, int>				currentAdProviderIndex		= new Dictionary<string, int>();
        /// <summary>
        /// Completed closes per ad type string, incremented in the non-deferred branch of
        /// OnAdClosed.
        /// </summary>
        private Dictionary<string, int>				currentAdProviderDisplayCount = new Dictionary<string, int>();
        /// <summary>
        /// Per ad type string, updated only by OnAdUnavailable.
        /// </summary>
        private Dictionary<string, int>             providerFailureCount        = new Dictionary<string, int>();

        /// <summary>
        /// Holds caller callbacks until LateUpdate flushes them.
        /// </summary>
        private ActionQueue mActionQueue = new ActionQueue();
		
        /// <summary>
        /// These counters are never reset, so their sum is compared against the number of providers
        /// registered at the time each report arrives.
        /// </summary>
        int providersSucceeded = 0;
        int providersFailed = 0;

        AdProviderInitializedDelegate initSucceededCallback;
        AdProviderInitializeFailedDelegate initFailedCallback;

        private bool initialized = false;

        /// <summary>
        /// A single manager-wide flag, overwritten by each ShowAd call. It is true only for
        /// RewardVideo and ContinueGame, and it decides whether OnAdClosed may defer.
        /// </summary>
        private bool isReward = false;
        /// <summary>
        /// Becomes true only inside the deferral paths (DeferredCloseEvt, or OnAdRewardReceived
        /// while a deferral is pending), so the first close of a rewarded request is always
        /// deferred.
        /// </summary>
        private bool rewardReceived = false;
        /// <summary>
        /// Handle of the pending deferred close, so OnAdRewardReceived can stop it early. It is
        /// null when no deferral is pending.
        /// </summary>
        private Coroutine deferredCloseEvent = null;

        //////////////////////////////////////////////////////////////////////////////////////
		// Initialization
		//////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Initialize the various ad providers. When all providers have been initialized, one of the 
        /// delegates passed in to this function will be called to notify. Note that this does not
        /// wait for preloading to occur before calling the delegate. If
        /// the App should block waiting for preload of an ad type to succeed before allowing
        /// user to advance to such ad (before calling ShowAd()), use IsPreloaded for that ad type.
        /// 
        /// For example, if your app wants to preload an interstitial, show a loading state on the Main Menu,
        /// and allow the user to move to the "Game" section of the game upon load completion of the ad, then
        /// you can preload the ad here with 'AdManager.PreloadAd(AdTypes.Interstitial)', and poll for
        /// 'AdManager.IsPreloaded(AdTypes.Interstitial)' before removing the Main Menu loading state and allowing
        /// the player to enter the game. When finished with the interstitial, it should be immediately preloaded again
        /// so the next attempt can be made to show it without load times.
        /// </summary>
        public void Init(AdProviderInitializedDelegate initSucceededDelegate, AdProviderInitializeFailedDelegate initFailedDelegate)
        {
            // The callbacks are stored before any provider starts, because a provider may report
            // from inside its own Init (the AdMob provider does so synchronously).
            Logger.Log("Initializing ad providers");
            initSucceededCallback = initSucceededDelegate;
            initFailedCallback = initFailedDelegate;

            if(mAdProviders.Count <= 0)
            {
                // With no providers registered, this reports failure at once through the parameter
                // itself, not the stored field.
                initFailedDelegate();
            }
            else
            {
                foreach(AdProvider provider in mAdProviders.Values)
                {
                    Logger.Log("Initializing provider: " + provider.GetType());
                    provider.initCompleteDelegate += ProviderCompletedInit;
                    provider.initFailedDelegate += ProviderFailedInit;
                    provider.Init();
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so this provider cannot be counted twice. Success is reported once
        /// every provider has reported, even if some failed; for example, with 2 providers, 1
        /// success and then 1 failure completes in ProviderFailedInit with "1 of 2 succeeded".
        /// </summary>
        private void ProviderCompletedInit(AdProvider provider)
        {
            Logger.Log("Provider initialized successfully: " + provider.GetType());

            provider.initCompleteDelegate -= ProviderCompletedInit;
            provider.initFailedDelegate -= ProviderFailedInit;
            
            providersSucceeded++;

            if(providersSucceeded + providersFailed >= mAdProviders.Count)
            {
                initialized = true;
                Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mAdProviders.Count));
                if(initSucceededCallback != null)
                {
                    initSucceededCallback();
                }
            }
        }

        /// <summary>
        /// Counts a failure. When this is the last report, initialization still counts as
        /// successful if any provider succeeded; only an all-failure result calls
        /// initFailedCallback.
        /// </summary>
        private void ProviderFailedInit(AdProvider provider)
        {
            Logger.Log("Provider failed to initialize: " + provider.GetType());

            provider.initCompleteDelegate -= ProviderCompletedInit;
            provider.initFailedDelegate -= ProviderFailedInit;

            providersFailed++;

            if(providersSucceeded + providersFailed >= mAdProviders.Count)
            {
                Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.", providersSucceeded, mAdProviders.Count));

                if(providersSucceeded > 0)
                {
                    initialized = true;
                    if(initSucceededCallback != null)
                    {
                        initSucceededCallback();
                    }
                }
                else
                {
                    if(initFailedCallback != null)
                    {
                        initFailedCallback();
                    }
                }
            }
        }

		//////////////////////////////////////////////////////////////////////////////////////
		// Provider Registration
		//////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Returns true when the specified provider is registered.
        /// </summary>
        public bool IsProviderRegistered(string providerKey)
        {
            return mAdProviders.ContainsKey(providerKey);
        }
		
        /// <summary>
        /// Register a new ad provider with the specified key.
        /// </summary>
        public void RegisterAdProvider(AdProvider provider, string providerKey)
        {
            // When "Ads.Enabled" is false (it defaults to true) no provider is ever registered, so
            // a later Init reports failure immediately.
            bool adServiceEnabled = AppConfig.Get<bool>("Ads.Enabled", true);
            if(!adServiceEnabled)
            {
                Logger.Log("Registering provider " + providerKey + " failed because that provider is disabled.");
                return;
            }

            if(IsProviderRegistered(providerKey))
            {
                Logger.Err("Attempted to register more than one ad provider with the same key: " + providerKey);
                return;
            }

            // The key is written onto the provider before it is stored, so the provider knows its
            // registered name.
            provider.ProviderKey = providerKey;

            mProviderKeyPriorities.Add(providerKey);
            mAdProviders.Add(providerKey, provider);

            // The provider's delegate fields start as empty lambdas, so these handlers are added
            // next to them. Every event a provider raises then flows into the token lookups below.
            provider.adDisplayedDelegate += OnAdDisplayed;
            provider.adUnavailableDelegate += OnAdUnavailable;
            provider.adClosedDelegate += OnAdClosed;
            provider.adRewardReceievedDelegate += OnAdRewardReceived;

            provider.adPreloadSucceededDelegate += OnAdPreloadRequestSucceeded;
            provider.adPreloadFailedDelegate += OnAdPreloadRequestFailed;
        }

        /// <summary>
        /// Unregister an ad provider that was previously registered with the specified key.
        /// </summary>
        public void UnregisterAdProvider(string providerKey)
        {
            if(! IsProviderRegistered(providerKey))
            {
                Logger.Warn(string.Format("Attempted to unregister ad provider that was not registered '{0}'", providerKey));
                return;
            }

            AdProvider provider = mAdProviders[providerKey];

            provider.adDisplayedDelegate -= OnAdDisplayed;
            provider.adUnavailableDelegate -= OnAdUnavailable;
            provider.adClosedDelegate -= OnAdClosed;
            provider.adRewardReceievedDelegate -= OnAdRewardReceived;

            provider.adPreloadSucceededDelegate -= OnAdPreloadRequestSucceeded;
            provider.adPreloadFailedDelegate -= OnAdPreloadRequestFailed;

            // Removing the handlers first means late events from this provider no longer reach the
            // manager's request tables.
            mProviderKeyPriorities.Remove(providerKey);
            mAdProviders.Remove(providerKey);
        }

        /// <summary>
        /// Return the ad provider registered with the specified key.
        /// </summary>
        public AdProvider GetAdProvider(string providerKey)
        {
            // Returns null for an unknown key and also for a registered provider whose IsAvailable
            // is false. Callers treat null as "cannot use".
            if(IsProviderRegistered(providerKey) == false || mAdProviders.Count <= 0 || mAdProviders.ContainsKey(providerKey) == false)
            {
                Logger.Log("Ad provider not registered: " + providerKey);
                return null;
            }

            AdProvider provider = mAdProviders[providerKey];
            if(provider.IsAvailable() == false)
            {
                Logger.Log("Ad provider registered but is unavailable: " + providerKey);
                return null;
            }

            return provider;
        }

        
		
		
		
		
		
		
		
		//////////////////////////////////////////////////////////////////////////////////////
		// Ad Preloading
		//////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Preload a specific ad. It is preferable to check IsPreloaded() before attempting to ShowAd().
        /// </summary>
        public void PreloadAd(AdTypes adType)
        {
            PreloadAd(adType.ToString(), null, null, null);
        }

        /// <summary>
        /// Preload a specific ad with the specified delegates.
        /// </summary>
        public void PreloadAd(AdTypes adType, AdPreloadCompletedDelegate preloadComplete, AdPreloadFailedDelegate preloadFailed, Dictionary<string, object> requestParams = null)
        {
            PreloadAd(adType.ToString(), preloadComplete, preloadFailed, requestParams);
        }

        /// <summary>
        /// Preload a specific ad. It is preferable to check IsPreloaded() before attempting to ShowAd().
        /// </summary>
        public void PreloadAd(string adType)
        {
            PreloadAd(adType, null, null, null);
        }

        /// <summary>
        /// Preload a specific ad with the specified delegates.
        /// </summary>
        public void PreloadAd(string adType, AdPreloadCompletedDelegate preloadComplete, AdPreloadFailedDelegate preloadFailed, Dictionary<string, object> requestParams)
        {
            // Early failures here call preloadFailed synchronously, while outcomes reported by
            // providers go through the action queue.
            if(! initialized)
            {
                if(preloadFailed != null)
                {
                    preloadFailed();
                }
                return;
            }

            // GetAdProviderConfig maps every type to "AdMob", so this works only if a provider was
            // registered under that key.
            AdTypeConfig adTypeConfig = this.GetAdProviderConfig(adType);

            string providerKey = adTypeConfig.ProviderId;
            if(providerKey == null || IsProviderRegistered(providerKey) == false)
            {
                Logger.Err("Cannot preload ad of type: " + adType + " because that type is not mapped to a registered provider.");
                if(preloadFailed != null)
                {
                    preloadFailed();
                }
                return;
            }

            AdProvider provider = this.GetAdProvider(providerKey);
            if(provider == null)
            {
                Logger.Log("Cannot preload ad on provider " + providerKey + " because that provider is not registered.");
                if(preloadFailed != null)
                {
                    preloadFailed();
                }
                return;
            }

            Logger.Log(string.Format("Preloading ad: {0}", adType));

            // When a dictionary is passed in, the "Uid" entry is added to it in place.
            requestParams = AddDefaultRequestParams(requestParams);

            AdPreloadRequest request = new AdPreloadRequest();
            request.preloadRequestToken = Guid.NewGuid().ToString();
            request.requestParams = requestParams;
            request.preloadComplete = preloadComplete;
            request.preloadFailed = preloadFailed;

            // The request must be stored before the provider is called, because a provider may
            // report success or failure within HandleAdPreloadRequest.
            mAdPreloadRequests[request.preloadRequestToken] = request;
            provider.HandleAdPreloadRequest(request.preloadRequestToken, adType, requestParams);
        }

        /// <summary>
        /// Returns true if the provider mapped to the specified ad type has that ad preloaded and ready to display via ShowAd().
        /// </summary>
        public bool IsPreloaded(AdTypes adType)
        {
            return IsPreloaded(adType.ToString());
        }

        /// <summary>
        /// Returns true if the provider mapped to the specified ad type has that ad preloaded and ready to display via ShowAd().
        /// </summary>
        public bool IsPreloaded(string adType)
        {
            // Returns false before initialization, for an unmapped type, or when the provider is
            // unavailable; otherwise the provider answers for the exact type string.
            if(! initialized)
            {
                return false;
            }

           AdTypeConfig adTypeConfig = this.GetAdProviderConfig(adType);

            string providerKey = adTypeConfig.ProviderId;
            if(providerKey == null || IsProviderRegistered(providerKey) == false)
            {
                return false;
            }

            AdProvider provider = this.GetAdProvider(providerKey);
            return provider != null && provider.IsPreloaded(adType);
        }
		
		
		
		
		
		
		
		
		
		//////////////////////////////////////////////////////////////////////////////////////
		// Ad Serving
		//////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Begin the process of displaying an ad with the specified ad type identifier.
        /// Upon one of the delegates being fired, the process is complete.
		/// </summary>
        public void ShowAd(AdTypes adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable)
        {
            ShowAd(adType.ToString(), adDisplayed, adClosed, adUnavailable, null);
        }

        /// <summary>
        /// Begin the process of displaying an ad with the specified ad type identifier.
        /// Upon one of the delegates being fired, the process is complete.
        /// </summary>
        public void ShowAd(AdTypes adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, AdRewardReceived adRewardReceived, Dictionary<string, object> requestParams = null)
        {
            ShowAd(adType.ToString(), adDisplayed, adClosed, adUnavailable, adRewardReceived, requestParams);
        }

        /// <summary>
		/// Begin the process of displaying an ad with the specified ad type identifier.
        /// Upon one of the delegates being fired, the process is complete.
		/// </summary>
        public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable)
        {
            ShowAd(adType, adDisplayed, adClosed, adUnavailable, null);
        }

        /// <summary>
        /// Begin the process of displaying an ad with the specified ad type identifier.
        /// Upon one of the delegates being fired, the process is complete.
        /// </summary>
        public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, Dictionary<string, object> adParams)
        {
            ShowAd(adType, adDisplayed, adClosed, adUnavailable, null, adParams);
        }

        /// <summary>
		/// Begin the process of displaying an ad with the specified ad type identifier.
        /// Upon one of the delegates being fired, the process is complete.
		/// </summary>
        public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, AdRewardReceived adRewardReceived, Dictionary<string, object> requestParams)
        {
            // Like PreloadAd, these early exits call adUnavailable synchronously and create no
            // request token.
            if(! initialized)
            {
                if(adUnavailable != null)
                {
                    adUnavailable();
                }
                return;
            }

            AdTypeConfig adTypeConfig = this.GetAdProviderConfig(adType);

            string providerKey = adTypeConfig.ProviderId;

            Logger.Log(string.Format("Showing ad of type {0}", adType));

            if(providerKey == null || IsProviderRegistered(providerKey) == false)
            {
                Logger.Err("Cannot display ad of type: " + adType + " because that type is not mapped to a registered provider.");
                if(adUnavailable != null)
                {
                    adUnavailable();
                }
                return;
            }

            AdProvider provider = this.GetAdProvider(providerKey);
            if(provider == null)
            {
                Logger.Log("Cannot show ad on provider " + providerKey + " because that provider is not registered.");
                if(adUnavailable != null)
                {
                    adUnavailable();
                }
                return;
            }

            requestParams = AddDefaultRequestParams(requestParams);

            // Enum names give "RewardVideo" and "ContinueGame", so only those two strings mark a
            // rewarded request.
            isReward = adType == AdTypes.RewardVideo.ToString() || adType == AdTypes.ContinueGame.ToString();

            // Cleared so a reward from an earlier showing cannot let this showing's close skip the
            // deferral.
            if(isReward) rewardReceived = false;


            AdRequest request = new AdRequest();
            request.requestToken = Guid.NewGuid().ToString();
            request.adType = adType;
            request.adDisplayed = adDisplayed;
            request.adClosed = adClosed;
            request.adUnavailable = adUnavailable;
            request.adRewardReceived = adRewardReceived;
            request.requestParams = requestParams;

            // Stored before HandleAdRequest, because a provider can report unavailable
            // synchronously (as the AdMob provider does).
            mAdRequests[request.requestToken] = request;

            Logger.Log(string.Format("Making ad request: {0}", adType));
            provider.HandleAdRequest(request.requestToken, adType, request.requestParams);
        }

        /// <summary>
        /// Does not remove the request, since a close or reward event for the same token is still
        /// expected.
        /// </summary>
        void OnAdDisplayed(string requestToken)
        {
            AdRequest request = GetAdRequest(requestToken);
            if(request != null)
            {
                Logger.Log("OnAdDisplayed called for requestToken " + requestToken);
                if(request.adDisplayed != null)
                {
                    // If this ad is fired immediately, it's possible that callers expect
                    // modifications to happen after the call to ShowAd(). Queuing the
                    // callback until LateUpdate allows operations after the ShowAd() to take place.
                    mActionQueue.QueueAction(() => { request.adDisplayed(); });
                }
            }
            else
            {
                Logger.Log("OnAdDisplayed called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Queues the caller's callback and ends the request. The failure count is bumped and then
        /// reset: with maxFailures at 1, a count going from 0 to 1 meets the limit, so 0 is stored
        /// again.
        /// </summary>
        void OnAdUnavailable(string requestToken)
        {
            AdRequest request = GetAdRequest(requestToken);
            if(request != null)
            {
                Logger.Log("OnAdUnavailable called for requestToken " + requestToken);
                if(request.adUnavailable != null)
                {
                    mActionQueue.QueueAction(() => { request.adUnavailable(); });
                }
                RemoveAdRequest(request);
                
                int numFailures = 0;
                if(providerFailureCount.ContainsKey(request.adType))
                {
                    numFailures = providerFailureCount[request.adType];
                }

                numFailures++;

                int maxFailures = 1;
                if(numFailures >= maxFailures)
                {
                    numFailures = 0;
                }
                providerFailureCount[request.adType] = numFailures;
            }
            else
            {
                Logger.Log("OnAdUnavailable called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Non-reward closes, and rewarded closes once rewardReceived is true, queue adClosed, end
        /// the request and increment the display count for the type. Otherwise the close is
        /// replayed by DeferredCloseEvt after two seconds, or sooner by OnAdRewardReceived.
        /// </summary>
        void OnAdClosed(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams)
        {
            AdRequest request = GetAdRequest(requestToken);
            if(request != null)
            {
                if(isReward && rewardReceived == false)
                {
                    Logger.Log("Deferring ad close event for token " + requestToken);
                    // Only the latest deferral handle is kept; the request stays in mAdRequests so
                    // the replayed close can still find it.
                    deferredCloseEvent = StartCoroutine(DeferredCloseEvt(requestToken, adRewarded, rewardParams));
                }
                else
                {
                    Logger.Log("OnAdClosed called for requestToken " + requestToken);
                    if (request.adClosed != null)
                    {
                        mActionQueue.QueueAction(() => { request.adClosed(adRewarded, rewardParams); });
                    }
                    RemoveAdRequest(request);

                    int currentDisplayCount = 0;
                    if(currentAdProviderDisplayCount.ContainsKey(request.adType))
                    {
                        currentDisplayCount = currentAdProviderDisplayCount[request.adType];
                    }

                    currentDisplayCount++;
                    currentAdProviderDisplayCount[request.adType] = currentDisplayCount;
                }
            }
            else
            {
                Logger.Log("OnAdClosed called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        IEnumerator DeferredCloseEvt(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams)
        {
            // After two seconds with no reward callback, this sets rewardReceived so the replayed
            // close takes the finishing branch. The close then carries the original adRewarded
            // value rather than true.
            yield return new WaitForSeconds(2);
            rewardReceived = true;
            deferredCloseEvent = null;
            OnAdClosed(requestToken, adRewarded, rewardParams);
        }
        

        /// <summary>
        /// The reward callback is queued whether or not a close is pending. If a deferred close is
        /// waiting, it is cancelled and the close runs now with adRewarded forced to true.
        /// </summary>
        void OnAdRewardReceived(string requestToken, Dictionary<string, object> rewardParams)
        {
            AdRequest request = GetAdRequest(requestToken);
            if(request != null)
            {
                Logger.Log("OnAdRewardReceived called for requestToken " + requestToken);
                if(request.adRewardReceived != null)
                {
                    mActionQueue.QueueAction(() => { request.adRewardReceived(rewardParams); });
                }
                if(isReward && deferredCloseEvent != null)
                {
                    StopCoroutine(deferredCloseEvent);
                    deferredCloseEvent = null;
                    rewardReceived = true;
                    OnAdClosed(requestToken, true, rewardParams);
                }
            }
            else
            {
                Logger.Log("OnAdRewardReceived called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Both preload outcomes end the request, so a second report for the same token only logs
        /// that the token was not found.
        /// </summary>
        void OnAdPreloadRequestSucceeded(string preloadRequestToken)
        {
            AdPreloadRequest request = GetAdPreloadRequest(preloadRequestToken);
            if(request != null)
            {
                Logger.Log("OnAdPreloadRequestSucceeded called for requestToken " + preloadRequestToken);
                if(request.preloadComplete != null)
                {
                    mActionQueue.QueueAction(() => { request.preloadComplete(); });
                }
                RemoveAdPreloadRequest(request);
            }
            else
            {
                Logger.Log("OnAdPreloadRequestSucceeded called for requestToken " + preloadRequestToken + " but that request token was not found.");
            }
        }

        void OnAdPreloadRequestFailed(string preloadRequestToken)
        {
            AdPreloadRequest request = GetAdPreloadRequest(preloadRequestToken);
            if(request != null)
            {
                Logger.Log("OnAdPreloadRequestFailed called for requestToken " + preloadRequestToken);
                if(request.preloadFailed != null)
                {
                    mActionQueue.QueueAction(() => { request.preloadFailed(); });
                }
                RemoveAdPreloadRequest(request);
            }
            else
            {
                Logger.Log("OnAdPreloadRequestFailed called for requestToken " + preloadRequestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// A missing token is logged here as an error, and callers log their own message as well.
        /// </summary>
        AdRequest GetAdRequest(string requestToken)
        {
            if(mAdRequests.ContainsKey(requestToken) == false)
            {
                Logger.Err(string.Format("No ad request in progress for request token: {0}", requestToken));
                return null;
            }

            return mAdRequests[requestToken]; // can be null
        }

        /// <summary>
        /// The contains check lets a request be finalized more than once without throwing.
        /// </summary>
        void RemoveAdRequest(AdRequest request)
        {
            Logger.Log("Ad request finalized. Removing requestToken from active requests: " + request.requestToken);
            if(mAdRequests.ContainsKey(request.requestToken))
            {
                mAdRequests.Remove(request.requestToken);
            }
        }

        AdPreloadRequest GetAdPreloadRequest(string preloadRequestToken)
        {
            if(mAdPreloadRequests.ContainsKey(preloadRequestToken) == false)
            {
                Logger.Err(string.Format("No ad preload request in progress for preload request token: {0}", preloadRequestToken));
                return null;
            }

            return mAdPreloadRequests[preloadRequestToken];
        }

        void RemoveAdPreloadRequest(AdPreloadRequest request)
        {
            Logger.Log("Ad preload request finalized. Removing requestToken from active preload requests: " + request.preloadRequestToken);
            mAdPreloadRequests.Remove(request.preloadRequestToken);
        }

        /// <summary>
        /// Running queued callbacks in LateUpdate means they fire on the main thread after the
        /// frame's Update calls, which may be in a later frame than the provider event.
        /// </summary>
        void LateUpdate()
        {
            mActionQueue.Flush();
        }

        /// <summary>
        /// Ignores the type and always returns provider "AdMob" with DisplayCount 1.
        /// </summary>
        AdTypeConfig GetAdProviderConfig(string type)
        {
            var config = new AdTypeConfig()
            {
                ProviderId = "AdMob",
                DisplayCount = 1
            };

            return config;
        }

        /// <summary>
        /// Looks up "Ads.Settings." plus the type, for example "Ads.Settings.Interstitial", and
        /// returns null when the key is missing.
        /// </summary>
        Config GetAdSettings(string type)
        {
            return AppConfig.Get<Config>("Ads.Settings." + type, null);
        }

        Dictionary<string, object> AddDefaultRequestParams(Dictionary<string, object> requestParams)
        {
            if (requestParams == null)
            {
                requestParams = new Dictionary<string, object>();
            }

            // Overwrites any caller-supplied "Uid" with Unity's device identifier.
            requestParams["Uid"] = SystemInfo.deviceUniqueIdentifier;

            return requestParams;
        }

        public delegate void AdProviderInitializedDelegate();
        public delegate void AdProviderInitializeFailedDelegate();

        public delegate void AdPreloadCompletedDelegate();
        public delegate void AdPreloadFailedDelegate();

        public delegate void AdDisplayedDelegate();
        /// <summary>
        /// rewardReceived is the adRewarded value from the close, which is forced to true when a
        /// pending deferral is cut short by a reward.
        /// </summary>
        public delegate void AdClosedDelegate(bool rewardReceived, Dictionary<string, object> rewardParams);
        public delegate void AdUnavailableDelegate();
        public delegate void AdRewardReceived(Dictionary<string, object> rewardParams);
    }
}
