/*
 * Plain data holders for ad calls. There is a show request with token, type, callbacks and
 * parameters, and a preload request with token, success and failure callbacks. There is also a
 * per-type provider id with a display count.
 */
using System.Collections.Generic;
using Cydalor.Core.Ads;

namespace Cydalor.Core.Ads
{
	public class AdRequest
	{
		public string requestToken;
		public string adType;
		public AdManager.AdDisplayedDelegate adDisplayed;
		public AdManager.AdClosedDelegate adClosed;
		public AdManager.AdUnavailableDelegate adUnavailable;
		public AdManager.AdRewardReceived adRewardReceived;
		public Dictionary<string, object> requestParams;
	}

	public class AdPreloadRequest
	{
		public string preloadRequestToken;
		public AdManager.AdPreloadCompletedDelegate preloadComplete;
		public AdManager.AdPreloadFailedDelegate preloadFailed;
		public Dictionary<string, object> requestParams;
	}

	public class AdTypeConfig
	{
		public string ProviderId;
		public int DisplayCount;
	}
}
