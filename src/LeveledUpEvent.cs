/*
 * An event type carrying one field, the new level.
 */
using Cydalor.Core.Event;

public class LeveledUpEvent : EventHelper<LeveledUpEvent>
{
    public int NewLevel;
}
