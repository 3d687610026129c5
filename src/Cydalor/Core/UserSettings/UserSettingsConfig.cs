/*
 * Plain setting data: a default store and save flag, plus per-key overrides whose keys the manager
 * matches as regex patterns.
 */
using System.Collections.Generic;
using Cydalor.Core.Async;

namespace Cydalor.Core.UserSettings
{
    public class SettingConfig
    {
        public string Store;
        public bool SaveImmediately;

        public override string ToString()
        {
            return $"Store: {Store} SaveImmediately: {SaveImmediately}";
        }
    }

    public class UserSettingsConfig
    {
        public string DefaultSettingsStore = "Remote";
        public bool SaveImmediatelyByDefault = false;
        public Dictionary<string, SettingConfig> Settings;
    }
}
