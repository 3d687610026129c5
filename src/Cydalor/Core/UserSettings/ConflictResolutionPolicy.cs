/*
 * Ways to settle conflicting user settings; only TakeNewest exists.
 */
namespace Cydalor.Core.UserSettings
{
    public enum ConflictResolutionPolicy
    {
        TakeNewest
    }
}
