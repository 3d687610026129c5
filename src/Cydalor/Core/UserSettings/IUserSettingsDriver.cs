using System.Collections.Generic;
using Cydalor.Core.Async;

namespace Cydalor.Core.UserSettings
{
    /// <summary>
    /// A store of user settings (local prefs, cloud save).
    /// </summary>
    public interface IUserSettingsDriver
    {
        Task<Dictionary<string, string>> Load();

        Task Store(Dictionary<string, string> settings);

        void ClearKey(string key);

        void ClearAll();
    }
}
