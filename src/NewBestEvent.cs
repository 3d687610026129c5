/*
 * Event carrying which top-score type was beaten, set at construction.
 */
using UnityEngine;

using Cydalor.Core.Event;

public class NewBestEvent : EventHelper<NewBestEvent>
{
    public TopScoreType type;

    public NewBestEvent(TopScoreType t)
    {
        type = t;
    }
}
