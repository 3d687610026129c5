/*
 * Event carrying the new level number after a level-up.
 */
using Cydalor.Core.Event;

public class PlayerLevelUpEvt : EventHelper<PlayerLevelUpEvt>
{
    public int newLevel;
}
