// Stand-in for Google Play Games: sign-in always succeeds, achievements and saved games are kept in memory, saved games open only
// once signed in; callbacks come on the next frame.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Three strategies here, unlike Play Games, which also offers UseManual, UseLastKnownGood and
    /// UseMostRecentlySaved.
    /// </summary>
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

    /// <summary>
    /// Only two properties here, unlike Play Games, whose saved game metadata also gives IsOpen,
    /// Description and LastModifiedTimestamp.
    /// </summary>
    public interface ISavedGameMetadata
    {
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public class SavedGameMetadataUpdate
    {
        internal TimeSpan? playedTime;

        public class Builder
        {
            readonly SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();
            /// <summary>
            /// The description is dropped in this stub, unlike Play Games, which stores it with the
            /// saved game.
            /// </summary>
            public Builder WithUpdatedDescription(string description) { return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { update.playedTime = newPlayedTime; return this; }
            public SavedGameMetadataUpdate Build() { return update; }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        static PlayGamesPlatform() { Engine.OnReset += () => instance = null; }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static PlayGamesPlatform Activate() { return Instance; }

        // Progress 0..100 per achievement id; it never goes down.
        public Dictionary<string, double> Achievements { get; } = new Dictionary<string, double>();

        public ISavedGameClient SavedGame { get; }

        internal bool authenticated;

        PlayGamesPlatform() { SavedGame = new SavedGameClient(this); }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            authenticated = true;
            NextFrame.Run(() => callback?.Invoke(true));
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double old;
            Achievements.TryGetValue(achievementID, out old);
            Achievements[achievementID] = Math.Max(old, Math.Min(100, Math.Max(0, progress)));
            NextFrame.Run(() => callback?.Invoke(true));
        }
    }

    class SavedGameMetadata : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public TimeSpan TotalTimePlayed { get; set; }
        internal byte[] data = new byte[0];
        internal bool open;

        internal SavedGameMetadata Copy(bool isOpen)
        {
            return new SavedGameMetadata { Filename = Filename, TotalTimePlayed = TotalTimePlayed, open = isOpen };
        }
    }

    // Saved games by file name; an open hands out an open copy of the file's metadata, a commit stores and closes it.
    class SavedGameClient : ISavedGameClient
    {
        readonly Dictionary<string, SavedGameMetadata> files = new Dictionary<string, SavedGameMetadata>();
        readonly PlayGamesPlatform platform;

        internal SavedGameClient(PlayGamesPlatform platform) { this.platform = platform; }

        /// <summary>
        /// source and resolutionStrategy are ignored here, unlike Play Games, which reads by the
        /// data source and settles conflicts by the strategy; with one copy per file name no
        /// conflict arises.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!platform.authenticated)
            {
                NextFrame.Run(() => callback(SavedGameRequestStatus.AuthenticationError, null));
                return;
            }
            if (string.IsNullOrEmpty(filename))
            {
                NextFrame.Run(() => callback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            SavedGameMetadata file;
            if (!files.TryGetValue(filename, out file)) files[filename] = file = new SavedGameMetadata { Filename = filename };
            var opened = file.Copy(true);
            NextFrame.Run(() => callback(SavedGameRequestStatus.Success, opened));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var file = Stored(metadata);
            var bytes = file == null ? null : (byte[])file.data.Clone();
            NextFrame.Run(() => completedCallback(file == null ? SavedGameRequestStatus.BadInputError : SavedGameRequestStatus.Success, bytes));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var file = Stored(metadata);
            if (file == null || updatedBinaryData == null)
            {
                NextFrame.Run(() => callback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            ((SavedGameMetadata)metadata).open = false;
            file.data = (byte[])updatedBinaryData.Clone();
            if (updateForMetadata != null && updateForMetadata.playedTime.HasValue) file.TotalTimePlayed = updateForMetadata.playedTime.Value;
            var committed = file.Copy(false);
            NextFrame.Run(() => callback(SavedGameRequestStatus.Success, committed));
        }

        // The stored file behind metadata that this client opened and that is still open, else null.
        SavedGameMetadata Stored(ISavedGameMetadata metadata)
        {
            var m = metadata as SavedGameMetadata;
            SavedGameMetadata file;
            return m != null && m.open && files.TryGetValue(m.Filename, out file) ? file : null;
        }
    }

    // Hidden runner that delivers callbacks queued in an earlier frame.
    class NextFrame : MonoBehaviour
    {
        static NextFrame main;
        readonly List<KeyValuePair<float, Action>> queue = new List<KeyValuePair<float, Action>>();

        internal static void Run(Action action)
        {
            if (main == null)
            {
                var go = new GameObject("[PlayGamesRunner]");
                DontDestroyOnLoad(go);
                main = go.AddComponent<NextFrame>();
            }
            main.queue.Add(new KeyValuePair<float, Action>(Time.time, action));
        }

        void Update()
        {
            var due = queue.FindAll(q => q.Key < Time.time);
            queue.RemoveAll(q => q.Key < Time.time);
            foreach (var q in due) q.Value();
        }
    }
}
