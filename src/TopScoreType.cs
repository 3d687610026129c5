/// <summary>
/// Picks which top score is meant: the best ever, or today's best.
/// </summary>
public enum TopScoreType
{
    BestEver,
    BestToday
}
