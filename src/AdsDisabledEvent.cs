/*
 * Payload-free event type dispatched when a purchase turns ads off.
 */
using Cydalor.Core.Event;

public class AdsDisabledEvent : EventHelper<AdsDisabledEvent>
{
}
