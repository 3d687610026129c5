using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine with its PlayerPrefs in a temporary folder, the shipped config loaded
/// and the player settings loaded, as the boot flow leaves them.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly List<string> Logs = new List<string>();
    readonly List<Action> cleanups = new List<Action>();

    protected EngineTest()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Directory.CreateTempSubdirectory("prefs").FullName;
        Engine.MessageLogged += Logs.Add;
        AppConfig.Initialize("Config/Config");
        PlayerConfig.Load();
    }

    public void Dispose()
    {
        cleanups.ForEach(cleanup => cleanup());
        Engine.MessageLogged -= Logs.Add;
        Engine.Reset();
        Directory.Delete(Engine.PersistentDataPath, true);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame();
        }
    }

    protected static void Seconds(float seconds)
    {
        Frames((int)Math.Ceiling(seconds / Engine.FrameStep) + 1);
    }

    protected static T Add<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    protected static void MainCamera()
    {
        Add<Camera>("Main Camera");
    }

    /// <summary>
    /// The events of type T dispatched through the context while the test runs.
    /// </summary>
    protected List<T> Listen<T>() where T : Cydalor.Core.Event.Event
    {
        var got = new List<T>();
        var dispatcher = Cydalor.Core.Context.Instance.GetEventDispatcher();
        var handle = dispatcher.Subscribe<T>(got.Add);
        cleanups.Add(() => dispatcher.Unsubscribe(handle));
        return got;
    }

    protected bool Logged(string text)
    {
        return Logs.Exists(line => line.Contains(text));
    }

    /// <summary>
    /// Loads a config written for the test in place of the shipped one.
    /// </summary>
    protected static void UseConfig(string json)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "TestConfig.json");
        File.WriteAllText(path, json);
        AppConfig.Initialize("Config/TestConfig");
        File.Delete(path);
    }

    /// <summary>
    /// Sets a serialized field, as a scene would.
    /// </summary>
    protected static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
