/*
 * MonoBehaviour that keeps an in-memory string cache of user settings over named storage drivers.
 * UserSettingsInit must run first: it builds the default per-setting config and registers "Local"
 * and "Remote" drivers, both backed by the PlayerPrefs local driver, each with an empty
 * pending-write buffer. Load merges every driver's data into the cache. Set writes to the cache
 * and to the pending buffer of the store chosen by the first matching key pattern, and Save or
 * SaveStore flush those buffers to the drivers. Application pause and quit both trigger Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Cydalor.Core.Async;

namespace Cydalor.Core.UserSettings
{
    public class UserSettingsManager : MonoBehaviour, IUserSettingsManager
    {
        private static readonly Type[] _allowedTypes = { typeof(int), typeof(float), typeof(bool), typeof(double), typeof(string), typeof(long) };
        
        // From initial configuration
        private UserSettingsConfig _config;
        /// <summary>
        /// Used for any key that matches none of the configured patterns.
        /// </summary>
        private SettingConfig _defaultSettingConfig;
        
        // Drivers
        private Dictionary<string, IUserSettingsDriver> _drivers = new Dictionary<string, IUserSettingsDriver>();
        
        // Runtime caches
        private Dictionary<string,string> _settingsCache = new Dictionary<string, string>();
        /// <summary>
        /// Per store name, the values set since that store's last flush.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _unsavedSettings = new Dictionary<string, Dictionary<string, string>>();
        
        public UserSettingsManager()
        {
        }
        
        public void UserSettingsInit(UserSettingsConfig config)
        {
            _config = config;
            _defaultSettingConfig = new SettingConfig
            {
                Store = _config.DefaultSettingsStore, SaveImmediately = _config.SaveImmediatelyByDefault
            };

            // Assigning by name means calling init again replaces the drivers, and the loop below
            // resets the buffers, dropping any unsaved changes.
            _drivers["Local"] = new UserSettingsLocalDriver("Local");
            _drivers["Remote"] = new UserSettingsLocalDriver("Remote");
        
            foreach (var driverKvp in _drivers)
            {
                _unsavedSettings[driverKvp.Key] = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The policy argument is not read here; when two drivers hold the same key, the result
        /// that comes later in the list wins.
        /// </summary>
        public Task Load(ConflictResolutionPolicy conflictResolutionPolicy)
        {
            var loadTasks = new List<Task<Dictionary<string, string>>>();
            foreach (var kvp in _drivers)
            {
                loadTasks.Add(kvp.Value.Load());
            }
            
            return Task.WhenAll(loadTasks).Then(results =>
            {
                Debug.Log("All user settings load tasks completed.");
                var userSettings = new Dictionary<string, string>();
                foreach (var task in results)
                {
                    var settings = task.Result;
                    if (settings != null)
                    {
                        foreach (var kvp in settings)
                        {
                            userSettings[kvp.Key] = kvp.Value;
                        }
                    }
                }
                
                // The cache is replaced as a whole, so values set before the load finishes drop
                // out of it, though they stay in the pending buffers.
                _settingsCache = userSettings;
            });
        }
        
        public void Set<T>(string key, T value)
        {
            var settingConfig = GetSettingConfig(key);

            // Throws for unsupported types before anything is changed.
            var serializedValue = SerializeValue(value);
                
            // Add/update current settings cache
            _settingsCache[key] = serializedValue;

            // Insert into unsaved storage area for the specified driver
            var targetStore = settingConfig.Store;
            if (!_drivers.ContainsKey(targetStore))
            {
                throw new InvalidOperationException($"Driver {targetStore} does not exist");
            }

            if (!_unsavedSettings.ContainsKey(targetStore))
            {
                _unsavedSettings[targetStore] = new Dictionary<string, string>();
            }
            // Repeated sets before a flush keep only the last value for each key.
            _unsavedSettings[targetStore][key] = serializedValue;

            // If requested, immediately store this setting
            if (settingConfig.SaveImmediately)
            {
                SaveStore(targetStore);
            }
        }

        public T Get<T>(string key, T defaultValue)
        {
            if (_settingsCache.ContainsKey(key))
            {
                var serializedValue = _settingsCache[key];
                // Text that does not fit T, e.g. "abc" read as int, makes Convert.ChangeType
                // throw, and it is not caught.
                return DeserializeValue<T>(serializedValue);
            }
            
            return defaultValue;
        }

        public bool HasKey(string key)
        {
            // True as soon as a key is set, even before it is saved.
            return _settingsCache.ContainsKey(key);
        }

        public Task Save()
        {
            var saveTasks = new List<Task>();
            foreach (var storeKvp in _drivers)
            {
                saveTasks.Add(SaveStore(storeKvp.Key));
            }

            // Stores with nothing pending contribute the task returned unchanged by SaveStore.
            return Task.WhenAll(saveTasks);
        }

        public Task SaveStore(string store)
        {
            if (!_drivers.ContainsKey(store))
            {
                throw new InvalidOperationException($"No player settings driver registered for key {store}");
            }

            var saveTask = Task.FromResult();
            
            if (_unsavedSettings.ContainsKey(store))
            {
                var unsavedSettings = _unsavedSettings[store];
                // Do not call the driver if we have nothing to update
                if (unsavedSettings.Count > 0)
                {
                    var driver = _drivers[store];
                    // The same dictionary is cleared right after this call, so a driver must copy
                    // the entries before it returns.
                    saveTask = driver.Store(unsavedSettings);

                    // Assume all settings were saved
                    unsavedSettings.Clear();
                }
            }
            
            return saveTask;
        }
        
        // Clear a single pref key
        public void ClearKey(string key)
        {
            _settingsCache.Remove(key);
            foreach (var kvp in _drivers)
            {
                kvp.Value.ClearKey(key);
                // The key is also dropped from the buffers so a later flush cannot write it back.
                _unsavedSettings[kvp.Key].Remove(key);
            }
        }

        // Clear ALL preference keys
        public void ClearAll()
        {
            _settingsCache.Clear();
            foreach (var kvp in _drivers)
            {
                kvp.Value.ClearAll();
                _unsavedSettings[kvp.Key].Clear();
            }
        }

        /// <summary>
        /// Patterns are tried in dictionary order and the first match wins; Regex.IsMatch is
        /// unanchored, so the pattern "audio" also matches "musicaudioVolume" unless written as
        /// "^audio$".
        /// </summary>
        private SettingConfig GetSettingConfig(string key)
        {
            if (_config.Settings != null)
            {
                foreach (var configSetting in _config.Settings)
                {
                    string keyPattern = configSetting.Key;
                    if (Regex.IsMatch(key, keyPattern))
                    {
                        return configSetting.Value;
                    }
                }
            }

            return _defaultSettingConfig;
        }

        private string SerializeValue<T>(T value)
        {
            // The type must match exactly, so short or an enum is rejected.
            if (!_allowedTypes.Contains(typeof(T)))
            {
                throw new InvalidCastException("UserSettings only supports int, float, bool, double, long, or string values");
            }
            
            // Uses the current culture, so a float set as 1.5 is stored as "1,5" on a
            // comma-decimal locale and parsed back by ChangeType under the same culture; a null
            // string throws here.
            return value.ToString();
        }

        private T DeserializeValue<T>(string serializedValue)
        {
            if (!_allowedTypes.Contains(typeof(T)))
            {
                throw new InvalidCastException("UserSettings only supports int, float, bool, double, long, or string values");
            }
            
            // E.g. a bool stored as "True" converts back to true.
            return (T)Convert.ChangeType(serializedValue, typeof(T));
        }
        
        void OnApplicationPause(bool pauseState)
        {
            if (pauseState)
            {
                // Flushes pending settings whenever the app is paused.
                Save();
            }
        }
        
        void OnApplicationQuit()
        {
            Save();
        }
    }
}
