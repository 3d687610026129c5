/// <summary>
/// Level themes. Default blocks fit every theme; Any marks items shown in every theme.
/// </summary>
public enum Theme
{
    Default,
    Any,
    Sand,
    Snow,
    Forest,
    Beach,
    Swamp,
    Moon,
    Jungle,
    Sea
}
