/*
 * Empty base class that every dispatchable event type derives from.
 */
namespace Cydalor.Core.Event
{
    public class Event
    {
    }
}
