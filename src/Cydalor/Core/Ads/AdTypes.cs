namespace Cydalor.Core.Ads
{
    /// <summary>
    /// Ad types; providers receive them as strings (ToString()).
    /// </summary>
    public enum AdTypes
    {
        Boot,
        Interstitial,
        RewardVideo,
        ContinueGame
    }
}
