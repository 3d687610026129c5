using System.Collections.Generic;






namespace Cydalor.Core.Ads
{
    public abstract class AdProvider
    {
        public delegate void AdProviderInitComplete								(AdProvider provider);
        public delegate void AdProviderInitFailed								(AdProvider provider);

        public delegate void AdProviderPreloadCompleteDelegate					(string preloadRequestToken);
        public delegate void AdProviderPreloadFailedDelegate					(string preloadRequestToken);

        public delegate void AdProviderDisplayedDelegate						(string requestToken);
        public delegate void AdProviderUnavailableDelegate						(string requestToken);
        public delegate void AdProviderClosedDelegate							(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams);
        public delegate void AdRewardReceivedDelegate							(string requestToken, Dictionary<string, object> rewardParams);
        public delegate void AdPreloadRequestSucceededDelegate					(string requestToken);
        public delegate void AdPreloadRequestFailedDelegate						(string requestToken);

        public string	 ProviderKey;

        public AdProviderInitComplete			initCompleteDelegate			= (AdProvider provider) => { };
        public AdProviderInitFailed				initFailedDelegate				= (AdProvider provider) => { };
		
        public AdProviderDisplayedDelegate		adDisplayedDelegate				= (string requestToken) => { };
        public AdProviderUnavailableDelegate	adUnavailableDelegate			= (string requestToken) => { };
        public AdProviderClosedDelegate			adClosedDelegate				= (string requestToken, bool adRewarded, Dictionary<string, object> rewardParams) => { };
        public AdRewardReceivedDelegate		    adRewardReceievedDelegate		= (string requestToken, Dictionary<string, object> rewardParams) => { };
		
        public AdPreloadRequestSucceededDelegate adPreloadSucceededDelegate		= (string requestToken) => { };
        public AdPreloadRequestFailedDelegate	adPreloadFailedDelegate			= (string requestToken) => { };

        public abstract void	Init();

        /////////////// Ad providers are given a generic ad type string when instructed to preload an ad. The provider
        /// is in charge of converting this string appropriately based on the platform and provider.
        public abstract void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams);

        /// Ad providers should check IsPreloaded before HandleAdRequest call to check if the requested ad type is preloaded.
        /// Note that the ad requested here could be a different instance of the adType that was preloaded, both have been
        /// setup with the appropriate requestParams by the appropriate AdProvider, so this is expected and safe.
        public abstract void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams);

        public virtual bool		IsAvailable()
        {
            return true;
        }

        public virtual bool IsPreloaded(string adType)
        {
            return false;
        }
    }
}
