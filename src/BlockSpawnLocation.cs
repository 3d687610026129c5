/// <summary>
/// Names the two spawn positions for a block: Beginning and End.
/// </summary>
public enum BlockSpawnLocation
{
    Beginning,
    End
}
