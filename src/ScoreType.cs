/// <summary>
/// Which score is meant: current, best ever, or best today.
/// </summary>
public enum ScoreType
{
    Current,
    BestEver,
    BestToday
}
