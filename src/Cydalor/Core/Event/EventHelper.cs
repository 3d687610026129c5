/*
 * Generic event subclass tied to another event type, adding no members.
 */
namespace Cydalor.Core.Event
{
    public class EventHelper<T> : Event where T : Event
    {
    }
}
