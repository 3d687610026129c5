/*
 * Settings driver that keeps all values as one JSON string dictionary inside a single Google Play
 * Games saved-game snapshot. Load opens the snapshot, keeping the longest-playtime version on
 * conflict, then reads it into a cache; concurrent callers share one pending load task. Store
 * merges values into the cache and writes the whole cache back with an updated played time, and
 * calls made while a save is pending share it. Playtime builds up from wall-clock time between
 * saves and is mirrored in PlayerPrefs. Store needs the saved-game client that only Load obtains.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Cydalor.Core.Async;

namespace Cydalor.Core.UserSettings
{
    public class UserSettingsRemoteDriverGooglePlay : IUserSettingsDriver
    {
        /// <summary>
        /// Non-null only while a load is in progress.
        /// </summary>
        private Task<Dictionary<string, string>> _loadTask;
        private Task _saveTask;

		private ISavedGameClient _savedGameClient;
        const string _snapshotKey = "__userPrefsSnapshotKey";
		const string _signedOutChangesKey = "__signedOutChangesKey";
		private ISavedGameMetadata _loadedSave = null;

		int _playtimeSeconds = 0;
		/// <summary>
		/// Reference point for elapsed playtime, reset at load and at each save that opens the
		/// snapshot successfully.
		/// </summary>
		DateTime _lastUpdateTime;
        private Dictionary<string, string> _settingsCache = new Dictionary<string, string>();

        public UserSettingsRemoteDriverGooglePlay()
        {
        }

		public Task<Dictionary<string, string>> Load ()
		{
			if (_loadTask != null) {
				return _loadTask;
			}

            _lastUpdateTime = System.DateTime.Now;
            // The PlayerPrefs count is used until the snapshot's own recorded playtime replaces
            // it.
            _playtimeSeconds = PlayerPrefs.GetInt("__playTimeSeconds", 0);

            Debug.Log("Loading User Settings from Google Play");
            _loadTask = new Task<Dictionary<string, string>>();


            _savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            _savedGameClient.OpenWithAutomaticConflictResolution(_snapshotKey, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, 
                (SavedGameRequestStatus openStatus, ISavedGameMetadata openedMetadata) =>
            {
				if (openStatus == SavedGameRequestStatus.Success) {
                    Debug.Log("Successfully opened save game file " + openedMetadata.Filename);
	        		// The cast truncates fractional seconds.
	        		_playtimeSeconds = (int)(openedMetadata.TotalTimePlayed.TotalSeconds);

                    _savedGameClient.ReadBinaryData(openedMetadata, (SavedGameRequestStatus readStatus, byte[] data) =>
                    {
	                    if (readStatus == SavedGameRequestStatus.Success) {
                            Debug.Log("Successfully loaded snapshot from google play " + _snapshotKey);

                            if (data != null)
                            {
                                var str = System.Text.Encoding.UTF8.GetString(data);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    // The snapshot replaces the cache whole, so values stored
                                    // before the load finishes are dropped.
                                    _settingsCache = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
                                }
                            }

                            _loadTask.Succeed(_settingsCache);
                            // Clearing the task makes the next Load start a fresh read instead of
                            // returning the finished one.
                            _loadTask = null;
	                    } else {
                            _loadTask.Fail(new UserSettingsException(string.Format("Error reading save game data {0}", _snapshotKey)));
                            _loadTask = null;
	                    }
                    });
				} else {
                    _loadTask.Fail(new UserSettingsException(string.Format("Error loading save game file {0}", _snapshotKey)));
                    _loadTask = null;
				}
			});

			return _loadTask;
		}

		public Task Store (Dictionary<string, string> settings)
		{
			// Empty input throws right away rather than failing a task.
			if (settings == null || settings.Count <= 0) {
				// We shouldn't really be saving an empty settings dictionary...
				throw new ArgumentException("Cannot store null or empty settings dictionary");
			}

			// Add/update our settings cache
            foreach (var entry in settings)
            {
                // Calls that share a pending save arrive before the open callback serialises the
                // cache, so that write includes their values.
                _settingsCache[entry.Key] = entry.Value;
            }

			// Don't allow more than 1 pending save task
			if (_saveTask != null) {
				return _saveTask;
			}

			_saveTask = new Task();

            _savedGameClient.OpenWithAutomaticConflictResolution(_snapshotKey, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged,
                (SavedGameRequestStatus openStatus, ISavedGameMetadata openedMetadata) =>
            {
                Task taskToAwait = _saveTask;
                _saveTask = null; // Clearing _saveTask, we can immediately start a new save after awaiting taskToAwait)

                if (openStatus == SavedGameRequestStatus.Success)
                {
					// advance playtime
                    var now = System.DateTime.Now;
					var elapsed = now - _lastUpdateTime;
                    _lastUpdateTime = now;
					// E.g. last update at 10:00:00 and open at 10:05:30 adds 330 seconds; an
					// elapsed 2.9 s adds only 2, and the rest is lost because the reference time
					// has already moved on.
					_playtimeSeconds += (int)(elapsed.TotalSeconds);
					PlayerPrefs.SetInt("__playTimeSeconds", _playtimeSeconds);

					// Overwrite our snapshot with the updated user settings
					string serializedSettings = JsonConvert.SerializeObject (_settingsCache, Newtonsoft.Json.Formatting.None);
					byte[] data = System.Text.Encoding.UTF8.GetBytes(serializedSettings);

					var updateMetaData = new SavedGameMetadataUpdate
						.Builder ()
						.WithUpdatedDescription("Saved game")
						.WithUpdatedPlayedTime(new TimeSpan(0, 0, _playtimeSeconds))
						.Build ();

					// The whole cache is written, not just the entries passed in this call.
					_savedGameClient.CommitUpdate (openedMetadata, updateMetaData, data, 
						(SavedGameRequestStatus status, ISavedGameMetadata metadata) => {
							if (status == SavedGameRequestStatus.Success) {
								taskToAwait.Succeed();
							} else {
								taskToAwait.Fail(new UserSettingsException("Error writing save data to google play"));
							}
						});
				} else {
					taskToAwait.Fail (new UserSettingsException ("Error opening previous save data for overwrite"));
				}
			});

			return _saveTask;
		}

        // Clear a single pref key
        public void ClearKey(string key)
        {
            // Only the cache changes; the snapshot keeps the key until the next Store writes the
            // cache back.
            _settingsCache.Remove(key);
        }

        // Clear ALL preference keys
        public void ClearAll()
        {
            _settingsCache.Clear();
        }
	}
}
