/*
 * Marker interface for a user settings manager; it declares no members.
 */
namespace Cydalor.Core.UserSettings
{
    public interface IUserSettingsManager
    {
    }
}
