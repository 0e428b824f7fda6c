/*
 * Carries an EventInfo as event arguments, the type EventComponent's state update handler
 * receives; the parameterless constructor carries null.
 */
using ZENLETIX.SimplSharp.Library.Components.EventArguments;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Events
{
    public class EventEventArgs : GenericEventArgs<EventInfo>
    {
        public EventEventArgs()
            : base(null)
        {
        }

        public EventEventArgs(EventInfo State)
            : base(State)
        {
        }
    }
}
