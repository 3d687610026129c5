/*
 * Static score values that dispatch a ScoreChangedEvent, tagged with its ScoreType, on every set.
 * The best-ever and best-today scores are saved in PlayerConfig, while the current score lives
 * only in memory.
 */
using UnityEngine;
using Cydalor.Core.Event;

public class ScoreChangedEvent : EventHelper<ScoreChangedEvent>
{
    public int score;
    public ScoreType scoreType;

    public ScoreChangedEvent(int aScore, ScoreType aScoreType)
    {
        score = aScore;
        scoreType = aScoreType;
    }
}

public class Score
{
    private static int _Current = 0;
    private static int _BestEver = 0;
    private static int _BestToday = 0;

    /// <summary>
    /// Current is not saved; each set, even to the same value, dispatches an event.
    /// </summary>
    public static int Current
    {
        get { return _Current; }
        set
        {
            _Current = value;
            Cydalor.Core.Context.Instance.GetEventDispatcher().DispatchEvent(new ScoreChangedEvent(_Current, ScoreType.Current));
        }
    }
    public static int BestEver
    {
        // Whenever the key exists, the stored value replaces the cached field, so PlayerConfig
        // wins; the field is returned alone only if the key was never set.
        get
        {
            if (PlayerConfig.IsSet("HighScoreAllTime"))
            {
                _BestEver = PlayerConfig.Get("HighScoreAllTime", _BestEver);
            }
            return _BestEver;
        }
        set
        {
            // The value is saved before the event is dispatched, so listeners reading BestEver see
            // the new value.
            _BestEver = value;
            PlayerConfig.Set("HighScoreAllTime", _BestEver);
            Cydalor.Core.Context.Instance.GetEventDispatcher().DispatchEvent(new ScoreChangedEvent(_BestEver, ScoreType.BestEver));
        }
    }
    public static int BestToday
    {
        // Same reload-from-PlayerConfig rule as BestEver, under HighScoreToday.
        get
        {
            if (PlayerConfig.IsSet("HighScoreToday"))
            {
                _BestToday = PlayerConfig.Get("HighScoreToday", _BestToday);
            }
            return _BestToday;
        }
        set
        {
            _BestToday = value;
            PlayerConfig.Set("HighScoreToday", _BestToday);
            Cydalor.Core.Context.Instance.GetEventDispatcher().DispatchEvent(new ScoreChangedEvent(_BestToday, ScoreType.BestToday));
        }
    }
}
