/*
 * Tests the core engine services: player settings kept across restarts, the saved-games settings
 * driver, score events, the event dispatcher and context services, JSON config read by dotted
 * path, tweens and easing, math and smoothing helpers, and the social services wrapper. Each class
 * derives from EngineTest, so every test starts from a reset engine with the shipped config and
 * player settings loaded. Asynchronous work such as promises, tweens and coroutines only moves
 * forward when a test calls Frames or Seconds, which run simulated frames. The services keep
 * static state, so tests must not run in parallel, and the EngineTest assembly attribute turns
 * parallel runs off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydalor.Core;
using Cydalor.Core.Async;
using Cydalor.Core.Event;
using Cydalor.Core.UserSettings;
using Cydalor.Core.Utility;
using GooglePlayGames;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class PlayerSettingsTests : EngineTest
{
    [Fact]
    public void SettingsAreKeptBetweenRuns()
    {
        // Writes one value of each supported kind: int, string, bool, float and long. The long
        // needs more than 32 bits, so it only comes back equal if it is stored without being
        // narrowed.
        PlayerConfig.Set("Coins", 5);
        PlayerConfig.Set("Name", "Ann");
        PlayerConfig.Set("Sound", false);
        PlayerConfig.Set("Volume", 0.5f);
        PlayerConfig.Set("Ticks", 1234567890123L);

        // Resetting the engine and loading again acts as a new run, so the reads below must come
        // from what was saved and not from values still held in memory.
        Engine.Reset();
        PlayerConfig.Load();

        Assert.True(PlayerConfig.IsSet("Coins"));
        Assert.Equal(5, PlayerConfig.Get("Coins", 0));
        Assert.Equal("Ann", PlayerConfig.Get("Name", ""));
        Assert.False(PlayerConfig.Get("Sound", true));
        Assert.Equal(0.5f, PlayerConfig.Get("Volume", 0f));
        Assert.Equal(1234567890123L, PlayerConfig.Get("Ticks", 0L));
        // A key that was never set returns the default passed in, here 7.
        Assert.Equal(7, PlayerConfig.Get("Missing", 7));
    }

    [Fact]
    public void UnsetAndClearAllForgetValues()
    {
        // This key is written straight to PlayerPrefs and not through PlayerConfig. The final
        // assertion expects ClearAll to leave it in place, so ClearAll must forget only the
        // settings PlayerConfig wrote itself.
        PlayerPrefs.SetInt("RequestedUserSignIn", 1);
        PlayerConfig.Set("A", 1);
        PlayerConfig.Set("B", 2);
        // Unset must take effect at once and must also survive the reset and load that follow.
        PlayerConfig.Unset("A");
        Assert.False(PlayerConfig.IsSet("A"));
        Engine.Reset();
        PlayerConfig.Load();
        Assert.False(PlayerConfig.IsSet("A"));
        Assert.True(PlayerConfig.IsSet("B"));

        PlayerConfig.ClearAll();
        Engine.Reset();
        PlayerConfig.Load();
        Assert.False(PlayerConfig.IsSet("B"));
        Assert.Equal(1, PlayerPrefs.GetInt("RequestedUserSignIn", 0));
    }

    [Fact]
    public void OnlySimpleTypesAreAccepted()
    {
        // Vector3 is not a supported kind. Writing one with Set throws InvalidCastException, and
        // so does passing a Vector3 default to Get, even when the key holds an int.
        Assert.Throws<InvalidCastException>(() => PlayerConfig.Set("Where", new Vector3(1f, 1f, 1f)));
        PlayerConfig.Set("Count", 3);
        Assert.Throws<InvalidCastException>(() => PlayerConfig.Get("Count", Vector3.zero));
    }

    [Fact]
    public void LoadCompleteRunsOnceAfterLoading()
    {
        // The EngineTest constructor has already loaded once before this handler subscribes. With
        // the two loads below added, the handler is expected to run exactly once.
        int calls = 0;
        PlayerConfig.LoadComplete += () => calls++;
        PlayerConfig.Load();
        PlayerConfig.Load();
        Assert.Equal(1, calls);
    }
}

public class CloudSettingsTests : EngineTest
{
    [Fact]
    public void StoredSettingsLoadBackThroughSavedGames()
    {
        // The driver is used before any sign-in. Within three frames the Then callback must not
        // run, so first stays null.
        var driver = new UserSettingsRemoteDriverGooglePlay();
        Dictionary<string, string> first = null;
        driver.Load().Then(settings => first = settings);
        Frames(3);
        Assert.Null(first);

        // After Authenticate, Load on storage that holds nothing yields an empty dictionary rather
        // than null.
        PlayGamesPlatform.Instance.Authenticate(success => { }, true);
        driver.Load().Then(settings => first = settings);
        Frames(3);
        Assert.Empty(first);

        bool stored = false;
        // One value holds a non-ASCII character, so the round trip also checks that text is
        // encoded and decoded without loss.
        driver.Store(new Dictionary<string, string> { { "Level", "4" }, { "Name", "Zoë" } }).Then(() => stored = true);
        Frames(3);
        Assert.True(stored);

        Dictionary<string, string> loaded = null;
        // A new driver instance reads the stored values back, which shows they live in the saved
        // game and not in the driver that stored them.
        new UserSettingsRemoteDriverGooglePlay().Load().Then(settings => loaded = settings);
        Frames(3);
        Assert.Equal("4", loaded["Level"]);
        Assert.Equal("Zoë", loaded["Name"]);
    }

    [Fact]
    public void EmptySettingsAreRefused()
    {
        var driver = new UserSettingsRemoteDriverGooglePlay();
        // Empty and null dictionaries both throw as soon as Store is called, not later through the
        // returned promise.
        Assert.Throws<ArgumentException>(() => driver.Store(new Dictionary<string, string>()));
        Assert.Throws<ArgumentException>(() => driver.Store(null));
    }
}

public class ScoreTests : EngineTest
{
    [Fact]
    public void ScoreChangesAreKeptAndDispatched()
    {
        // Listen subscribes through the context dispatcher and collects the events in the order
        // they are dispatched.
        var events = Listen<ScoreChangedEvent>();

        Score.Current = 3;
        Score.BestEver = 40;
        Score.BestToday = 12;

        // Each setter dispatches one ScoreChangedEvent that carries its score type and new value,
        // in the same order as the assignments.
        Assert.Equal(new[] { ScoreType.Current, ScoreType.BestEver, ScoreType.BestToday }, events.Select(e => e.scoreType));
        Assert.Equal(new[] { 3, 40, 12 }, events.Select(e => e.score));
        Assert.Equal(40, PlayerConfig.Get("HighScoreAllTime", 0));

        // BestToday is read back from the HighScoreToday setting, so writing that setting directly
        // changes the property to 15 while BestEver stays at 40.
        PlayerConfig.Set("HighScoreToday", 15);
        Assert.Equal(40, Score.BestEver);
        Assert.Equal(15, Score.BestToday);
    }
}

public class EventTests : EngineTest
{
    /// <summary>
    /// A minimal event type with one int payload, used only to test dispatch.
    /// </summary>
    class Ping : EventHelper<Ping> { public int value; }

    [Fact]
    public void SubscribersGetEventsUntilTheyUnsubscribe()
    {
        var dispatcher = new EventDispatcher();
        var got = new List<int>();
        var handle = dispatcher.Subscribe<Ping>(p => got.Add(p.value));
        // This subscriber listens to a different event type. Its -1 must never show up in the
        // list, so dispatch goes only to handlers of the exact type.
        dispatcher.Subscribe<ScoreChangedEvent>(e => got.Add(-1));

        dispatcher.DispatchEvent(new Ping { value = 1 });
        // Once unsubscribed, the first handler misses value 2, which leaves only 1 in the list.
        dispatcher.Unsubscribe(handle);
        dispatcher.DispatchEvent(new Ping { value = 2 });

        Assert.Equal(new[] { 1 }, got);

        // The variable is declared before the lambda so the lambda can capture it and pass its own
        // handle to Unsubscribe. Unsubscribing from inside a dispatch must not throw, and it must
        // stop value 4 from arriving.
        EventHandle<Ping> once = null;
        once = dispatcher.Subscribe<Ping>(p => { got.Add(p.value); dispatcher.Unsubscribe(once); });
        dispatcher.DispatchEvent(new Ping { value = 3 });
        dispatcher.DispatchEvent(new Ping { value = 4 });
        Assert.Equal(new[] { 1, 3 }, got);
    }

    [Fact]
    public void ContextServiceIsTheEnabledOne()
    {
        // The context returns the same dispatcher instance on every call.
        Assert.Same(Context.Instance.GetEventDispatcher(), Context.Instance.GetEventDispatcher());
        var service = Add<GameplayService>("Gameplay");
        Assert.Same(service, Context.Instance.GetService<GameplayService>());

        // A service on a deactivated object is no longer returned. A service type that was never
        // added also returns null.
        service.gameObject.SetActive(false);
        Assert.Null(Context.Instance.GetService<GameplayService>());
        Assert.Null(Context.Instance.GetService<CheckpointService>());
    }
}

public class ConfigTests : EngineTest
{
    static Config Parse(string json)
    {
        // The cast with `as` gives null when the JSON root is not an object.
        return new Config(JSON.Parse(json) as JSONClass);
    }

    [Fact]
    public void ValuesAreReadByDottedPath()
    {
        var config = Parse("{\"A\":{\"Int\":3,\"Float\":1.5,\"Double\":2.5,\"Bool\":true,\"Text\":\"hi\",\"List\":[1,2,3],\"Items\":[{\"N\":1},{\"N\":2}]}}");

        Assert.Equal(3, config.Get("A.Int", 0));
        Assert.Equal(1.5f, config.Get("A.Float", 0f));
        Assert.Equal(2.5, config.Get("A.Double", 0.0));
        Assert.True(config.Get("A.Bool", false));
        Assert.Equal("hi", config.Get<string>("A.Text", null));
        // Arrays convert to int[], arrays of objects convert to Config[], and an object converts
        // to a nested Config.
        Assert.Equal(new[] { 1, 2, 3 }, config.Get<int[]>("A.List", null));
        Assert.Equal(new[] { 1, 2 }, config.Get<Config[]>("A.Items", null).Select(c => c.Get("N", 0)));
        Assert.Equal(3, config.Get<Config>("A", null).Get("Int", 0));
        // A missing leaf and a missing parent both return the default instead of throwing.
        Assert.Equal(9, config.Get("A.Missing", 9));
        Assert.Equal(8, config.Get("B.Missing", 8));
        // Asking for the string "hi" as an int returns the default 7 and does not throw.
        Assert.Equal(7, Parse("{\"A\":{\"Text\":\"hi\"}}").Get("A.Text", 7));
    }

    [Fact]
    public void UnsupportedTypesAreRefused()
    {
        var config = Parse("{\"D\":2.5}");
        // An unsupported requested type throws InvalidCastException even though the key exists.
        Assert.Throws<InvalidCastException>(() => config.Get("D", Vector3.zero));
    }

    [Fact]
    public void UpdatesReplaceTopLevelKeys()
    {
        var config = Parse("{\"A\":1,\"B\":2}");
        Assert.Equal(1, config.Get("A", 0));

        // The update overwrites A and B and adds C. The enumeration that follows yields the keys
        // in order and the values as strings, so B comes back as "20".
        config.ApplyUpdatedConfig(Parse("{\"A\":10,\"B\":20,\"C\":30}"));

        Assert.Equal(10, config.Get("A", 0));
        Assert.Equal(20, config.Get("B", 0));
        Assert.Equal(30, config.Get("C", 0));
        Assert.Equal(new[] { "A", "B", "C" }, config.Select(kvp => kvp.Key));
        Assert.Equal("20", config.First(kvp => kvp.Key == "B").Value);
    }

    [Fact]
    public void AppConfigReadsTheShippedConfig()
    {
        // These read the shipped Config/Config that EngineTest loads, and Load with a missing
        // resource path returns null.
        Assert.False(AppConfig.Get<bool>("General.TrialModeEnabled", true));
        Assert.False(string.IsNullOrEmpty(AppConfig.Get<string>("Ads.Providers.AdMob.Android.InterstitialAd")));
        Assert.NotEmpty(AppConfig.Get<Config[]>("Gameplay.Levels"));
        Assert.Null(Config.Load("Config/Missing"));
    }
}

public class TweenTests : EngineTest
{
    [Fact]
    public void MoveToReachesTheTargetAndCompletes()
    {
        var go = new GameObject("Mover");
        bool done = false;
        var handle = Tween.MoveTo(go, new Vector3(4f, 0f, 0f), 0.5f).OnComplete(() => done = true);
        Assert.True(handle.IsRunning());

        // Seconds runs ceil(seconds / FrameStep) + 1 frames, so 0.6 s covers the 0.5 s tween with
        // at least one frame to spare.
        Seconds(0.6f);

        Assert.True(done);
        Assert.False(handle.IsRunning());
        Assert.Equal(4f, go.transform.localPosition.x, 3);
    }

    [Fact]
    public void ZeroDurationAppliesAtOnce()
    {
        var go = new GameObject("Sprite");
        var sprite = go.AddComponent<SpriteRenderer>();
        go.transform.position = new Vector3(1f, 2f, 0f);
        bool done = false;

        // A zero duration returns the shared instant handle and runs OnComplete at once, so done
        // is already true without any frame running.
        Assert.Same(TweenHandle.TweenHandleInstant, Tween.MoveBy(go, new Vector3(0f, 3f, 0f), 0f).OnComplete(() => done = true));
        Tween.ScaleBy(go, new Vector3(0.5f, 0.5f, 0f), 0f);
        Tween.RotateTo(go, new Vector3(0f, 0f, 90f), 0f);
        Tween.ColorTo(go, Color.red, 0f);
        Tween.FadeTo(go, 0.25f, 0f);

        Assert.True(done);
        // MoveBy adds to the current position: (1,2,0) + (0,3,0) = (1,5,0). ScaleBy adds in the
        // same way: (1,1,1) + (0.5,0.5,0) = (1.5,1.5,1).
        Assert.Equal(new Vector3(1f, 5f, 0f), go.transform.position);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1f), go.transform.localScale);
        Assert.Equal(90f, go.transform.localRotation.eulerAngles.z, 3);
        // ColorTo sets red at full alpha, then FadeTo changes only the alpha to 0.25. The order of
        // the two calls decides the final colour.
        Assert.Equal(new Color(1f, 0f, 0f, 0.25f), sprite.color);
    }

    [Fact]
    public void PlayUsesTheSerializedProperties()
    {
        var go = new GameObject("Tweened");
        // The Tween is set up the way a serialized component would be. Property values are
        // strings, and "2,3,1" is parsed into the target scale.
        var tween = new Tween
        {
            TypeOfTween = TweenType.ScaleTo,
            Duration = 0.2f,
            Easing = EaseType.QuadraticOut,
            Properties = new[] { new Tween.TweenProperty { Key = "Scale", Value = "2,3,1" } }
        };
        float last = -1f;
        tween.Play(go).OnUpdate((float t) => last = t);
        Seconds(0.3f);

        Assert.True(last >= 0f);
        Assert.Equal(new Vector3(2f, 3f, 1f), go.transform.localScale);
        var audio = go.AddComponent<AudioSource>();
        // The AudioTo type reads its target from the Volume property string. With zero duration it
        // applies at once and returns the instant handle.
        Assert.Same(TweenHandle.TweenHandleInstant, new Tween { TypeOfTween = TweenType.AudioTo, Duration = 0f, Properties = new[] { new Tween.TweenProperty { Key = "Volume", Value = "0.5" } } }.Play(go));
        Assert.Equal(0.5f, audio.volume);
    }

    [Fact]
    public void AudioToTweensTheVolume()
    {
        var audio = new GameObject("Music").AddComponent<AudioSource>();
        bool done = false;
        Tween.AudioTo(audio.gameObject, 0.2f, 0.5f).OnComplete(() => done = true);
        Seconds(0.25f);
        // Halfway through the 0.5 s tween the volume must be between its starting value and the
        // 0.2 target, which the loose 0.3 to 0.9 range allows for.
        Assert.InRange(audio.volume, 0.3f, 0.9f);
        Seconds(0.3f);
        Assert.True(done);
        Assert.Equal(0.2f, audio.volume, 3);
    }

    [Fact]
    public void CancelStopsTheTweenAndWaitEnds()
    {
        var go = new GameObject("Stopped");
        var handle = Tween.MoveTo(go, new Vector3(10f, 0f, 0f), 1f);
        Seconds(0.2f);
        // Cancelling at 0.2 s leaves the object part of the way to x 10, and it stays there for
        // the next second.
        handle.Cancel();
        float x = go.transform.localPosition.x;
        Seconds(1f);
        Assert.Equal(x, go.transform.localPosition.x);
        Assert.True(x > 0f && x < 10f);

        var behaviour = go.AddComponent<TweenBehaviour>();
        bool waited = false;
        // WaitThen's callback must not run while the 0.3 s tween is still going, and must have run
        // once it has finished.
        behaviour.StartCoroutine(WaitThen(Tween.MoveTo(go, Vector3.zero, 0.3f), () => waited = true));
        Seconds(0.2f);
        Assert.False(waited);
        Seconds(0.3f);
        Assert.True(waited);

        waited = false;
        var cancelled = Tween.MoveTo(go, Vector3.one, 1f);
        behaviour.StartCoroutine(WaitThen(cancelled, () => waited = true));
        // A cancelled tween must also end Wait, so the waiting coroutine finishes within two
        // frames.
        cancelled.Cancel();
        Frames(2);
        Assert.True(waited);
    }

    /// <summary>
    /// Runs a callback once the handle's Wait yield returns, so tests can see when a tween has
    /// finished.
    /// </summary>
    static System.Collections.IEnumerator WaitThen(TweenHandle handle, Action then)
    {
        yield return handle.Wait();
        then();
    }
}

public class EasingTests
{
    [Fact]
    public void EveryEaseRunsFromStartToEnd()
    {
        // Ease takes the start value, end value, duration, elapsed time and ease type. At time 0
        // every ease gives the start value 2. At the full duration every ease gives the end value
        // 10, except Shake and Punch, which come back to 2.
        foreach (EaseType ease in Enum.GetValues(typeof(EaseType)))
        {
            float end = ease == EaseType.Shake || ease == EaseType.Punch ? 2f : 10f;
            Assert.Equal(2f, Easing.Ease(2f, 10f, 4f, 0f, ease), 1);
            Assert.Equal(end, Easing.Ease(2f, 10f, 4f, 4f, ease), 1);
        }
        // Linear at half time gives 2 + 8 × 0.5 = 6, and QuadraticIn gives 2 + 8 × 0.5² = 4.
        Assert.Equal(6f, Easing.Ease(2f, 10f, 4f, 2f, EaseType.Linear), 3);
        Assert.Equal(4f, Easing.Ease(2f, 10f, 4f, 2f, EaseType.QuadraticIn), 3);
    }

    [Fact]
    public void CurveIsSampledAtNormalisedTime()
    {
        var curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        // The time is divided by the duration before the curve is sampled: 1 / 2 = 0.5 on a
        // straight 0-to-1 curve gives 0 + 10 × 0.5 = 5.
        Assert.Equal(5f, Easing.EaseAnimationCurve(0f, 10f, 2f, 1f, curve), 3);
        Assert.Equal(10f, Easing.EaseAnimationCurve(0f, 10f, 2f, 2f, curve), 3);
    }
}

public class HelperTests : EngineTest
{
    [Fact]
    public void AnglesAndWedges()
    {
        // Angles are wrapped into [0, 360): -90 becomes 270 and 370 becomes 10.
        Assert.Equal(270f, MathUtils.NormalizeAngle360(-90f));
        Assert.Equal(10f, MathUtils.NormalizeAngle360(370f));
        // SignedAngle returns radians and is positive for a counterclockwise turn, so right-to-up
        // gives +π/2 and up-to-right gives -π/2.
        Assert.Equal(Mathf.PI / 2f, MathUtils.SignedAngle(Vector2.right, Vector2.up), 4);
        Assert.Equal(-Mathf.PI / 2f, MathUtils.SignedAngle(Vector2.up, Vector2.right), 4);

        float deviation;
        // There are 4 wedges of 90° each, and 100° lands in wedge 1. The deviation it gives is 1 -
        // 10/45, about 0.778.
        Assert.Equal(1, MathUtils.GetAngleWedgeIndex(100f, 4, 0f, 1f, out deviation));
        Assert.Equal(1f - 10f / 45f, deviation, 4);
        // The same angle with 0.5 as the last argument is expected to return -1, meaning no wedge.
        Assert.Equal(-1, MathUtils.GetAngleWedgeIndex(100f, 4, 0f, 0.5f));
        // An offset of 90° moves the same 100° angle into wedge 0.
        Assert.Equal(0, MathUtils.GetAngleWedgeIndex(100f, 4, 90f));
    }

    [Fact]
    public void SmootherAveragesTheFilledSlots()
    {
        var smoother = new Smoother(2);
        // The average covers only the slots filled so far: first 2 alone, then (2 + 4) / 2 = 3,
        // then the oldest value drops out and (4 + 6) / 2 = 5.
        Assert.Equal(new Vector3(2f, 0f, 0f), smoother.Add(new Vector3(2f, 0f, 0f)));
        Assert.Equal(new Vector3(3f, 0f, 0f), smoother.Add(new Vector3(4f, 0f, 0f)));
        Assert.Equal(new Vector3(5f, 0f, 0f), smoother.Add(new Vector3(6f, 0f, 0f)));
    }

    [Fact]
    public void SmootherStartsEmptyWhenItsLengthChanges()
    {
        var smoother = new Smoother(5);
        for (int i = 0; i < 4; i++) smoother.Add(new Vector3(2f, 0f, 0f));
        // Changing NumTimesteps empties the buffer, so the next Add returns 6 alone instead of a
        // mix with the earlier 2s.
        smoother.NumTimesteps = 3;
        Assert.Equal(new Vector3(6f, 0f, 0f), smoother.Add(new Vector3(6f, 0f, 0f)));
        smoother.Add(new Vector3(6f, 0f, 0f));
        smoother.Add(new Vector3(6f, 0f, 0f));
        smoother.NumTimesteps = 5;
        Assert.Equal(new Vector3(6f, 0f, 0f), smoother.Add(new Vector3(6f, 0f, 0f)));
    }

    [Fact]
    public void SmallHelpers()
    {
        // range is max minus min with no swap, so min 3 and max 1 give -2.
        Assert.Equal(-2f, new Range(3f, 1f).range);
        Assert.Equal("(min: 1, max: 3)", new Range(1f, 3f).ToString());
        Assert.True(Utility.IsTouchScreenDevice());
        Assert.False(Utility.IsEditor());
        Assert.False(Utility.UnityRemoteDetected());
        // NormalizeScreenCoordinate divides by the screen size: (width/2, height/4) becomes (0.5,
        // 0.25).
        Assert.Equal(new Vector2(0.5f, 0.25f), Utility.NormalizeScreenCoordinate(new Vector2(Screen.width / 2f, Screen.height / 4f)));

        // The message is the code, " - ", then the formatted text. With no text, only "E1 - " is
        // left.
        var error = new ApplicationException("E42", "Bad {0}", "input");
        Assert.Equal("E42 - Bad input", error.Message);
        Assert.Equal("E42", error.GetErrorCode());
        Assert.Equal("E1 - ", new ApplicationException("E1").Message);
    }

    [Fact]
    public void LineSegmentsMeetWhenTheyCrossOrTouch()
    {
        Func<float, float, float, float, LineSegment> segment = (x1, y1, x2, y2) => new LineSegment { p1 = new Vector2(x1, y1), p2 = new Vector2(x2, y2) };
        // The segments meet when they cross, when they touch at an end point, and when they lie on
        // one line and overlap.
        Assert.True(segment(0f, 0f, 2f, 2f).Intersects(segment(0f, 2f, 2f, 0f)));
        Assert.True(segment(0f, 0f, 1f, 1f).Intersects(segment(1f, 1f, 2f, 0f)));
        Assert.True(segment(0f, 0f, 2f, 0f).Intersects(segment(1f, 0f, 3f, 0f)));
        // The segments do not meet when they are parallel, when they lie on one line but are
        // apart, or when a segment's line would cross the other but the crossing falls past its
        // end.
        Assert.False(segment(0f, 0f, 2f, 0f).Intersects(segment(0f, 1f, 2f, 1f)));
        Assert.False(segment(0f, 0f, 1f, 0f).Intersects(segment(2f, 0f, 3f, 0f)));
        Assert.False(segment(0f, 0f, 1f, 0f).Intersects(segment(2f, -1f, 2f, 1f)));
    }

    [Fact]
    public void ActionQueueRunsQueuedActionsOnFlush()
    {
        var queue = new ActionQueue();
        var ran = new List<int>();
        // An action queued while Flush is running waits for the next Flush, so the first Flush
        // runs only 1.
        queue.QueueAction(() => { ran.Add(1); queue.QueueAction(() => ran.Add(2)); });
        Assert.Empty(ran);
        queue.Flush();
        Assert.Equal(new[] { 1 }, ran);
        queue.Flush();
        Assert.Equal(new[] { 1, 2 }, ran);
    }
}

public class SocialGameServicesTests : EngineTest
{
    [Fact]
    public void SignInAndAchievementsReachPlayGames()
    {
        var services = SocialGameServices.Main;
        services.Init();
        bool? signedIn = null;
        services.SignIn(success => signedIn = success, false);
        Frames(2);
        // SignIn reports success after the simulated sign-in frames have run.
        Assert.True(signedIn);

        services.LogAchievement("Oil1");
        services.LogAchievementProgress("Oil8", 0.25f);
        Frames(2);
        // LogAchievement unlocks at 100 percent, and a progress fraction of 0.25 is reported as 25
        // percent.
        Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["Oil1"]);
        Assert.Equal(25.0, PlayGamesPlatform.Instance.Achievements["Oil8"], 3);
    }
}
