using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Cydalor.Core.Async;

namespace Cydalor.Core.UserSettings
{
    public class UserSettingsLocalDriver : IUserSettingsDriver
    {
        private readonly string _settingsStoreKey;
        private Dictionary<string, string> _localSettingsCache = new Dictionary<string, string>();

        public UserSettingsLocalDriver(string driverKey)
        {
            // Store config for this specific driver in a settings object associated w/ the driver key
            _settingsStoreKey = driverKey + "__appSettings";
        }

        // Load local settings from disk -- PlayerPrefs is a simple key-value serialization but we want to be able to add/change individual keys w/out
        // recreating the whole PlayerPrefs blob, so we'll serialize/deserialze our local backing store of UserSettings as a single PlayerPrefs key
        public Task<Dictionary<string, string>> Load()
        {
            string serializedSettings = PlayerPrefs.GetString(_settingsStoreKey);

            _localSettingsCache = JsonConvert.DeserializeObject<Dictionary<string, string>>(serializedSettings);
            if (_localSettingsCache == null)
            {
                _localSettingsCache = new Dictionary<string, string>();
            }
            return Task.FromResult(_localSettingsCache);
        }

        // Save local settings to disk
        public Task Store(Dictionary<string, string> settings)
        {
            // Add/update our local settings cache
            foreach (var entry in settings)
            {
                _localSettingsCache[entry.Key] = entry.Value;
            }

            // Overwrite our serialized settings key to store the updated settings cache
            SaveSettingsCacheToDisk();

            // Local store driver always succeeds
            return Task.FromResult();
        }

        // Clear a single preference key
        public void ClearKey(string key)
        {
            _localSettingsCache.Remove(key);
            SaveSettingsCacheToDisk();
        }

        // Clear ALL of this driver's preference keys
        public void ClearAll()
        {
            _localSettingsCache.Clear();
            SaveSettingsCacheToDisk();
        }

        // Serialize current settings cache to PlayerPrefs on disk
        private void SaveSettingsCacheToDisk()
        {
            string serializedSettings = JsonConvert.SerializeObject(_localSettingsCache, Newtonsoft.Json.Formatting.None);
            PlayerPrefs.SetString(_settingsStoreKey, serializedSettings);
            PlayerPrefs.Save();
        }
    }
}
