/*
 * Event with the oil just consumed and the running total.
 */
using Cydalor.Core.Event;

public class OilConsumedEvent : EventHelper<OilConsumedEvent>
{
    public float Delta;
    public float Total;
}
