/*
 * Event with the oil one drink consumed and the total so far.
 */
using Cydalor.Core.Event;

public class PlayerDrinkOilEvt : EventHelper<PlayerDrinkOilEvt>
{
    public float OilConsumedDelta;
    public float TotalOilConsumed;
}
