/*
 * Keeps the latest EventInfo for one event and announces its changes. UpdateState(string)
 * deserializes JSON text into an EventInfo and hands it to the EventInfo overload. That overload
 * replaces State and raises OnProcessUpdate only when the new value differs from the stored one in
 * a compared field.
 */
using ZENLETIX.SimplSharp.Library.Components.States;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.ComponentStates
{
    /// <summary>
    /// Holds the current state of an event.
    /// </summary>
    public class EventComponentState : ComponentState<EventInfo>
    {
        #region Events
        public event EventInfoEventHandler OnProcessUpdate;
        #endregion Events

        #region Constructors
        public EventComponentState() : base()
        {
        }

        public EventComponentState(EventInfo state)
            : base(state)
        {
        }

        public EventComponentState(EventInfo state, EventInfo initialState)
            : base(state, initialState)
        {
        }

        #endregion Constructors

        #region Methods
        public override void UpdateState(string value)
        {
            var response = JsonConvert.DeserializeObject<EventInfo>(value);
            UpdateState(response);
        }

        public void UpdateState(EventInfo value)
        {
            // A null value, such as the one that deserializing the JSON text null gives, is
            // ignored, and State keeps its previous value.
            if (value != null)
            {
                // Only these seven fields are compared. A value that matches State in all of them,
                // even as a different object, is dropped without an event. While State is null,
                // the first non-null value always gets through.
                if (State == null
                    || value.Command != State.Command
                    || value.Description != State.Description
                    || value.DisplayName != State.DisplayName
                    || value.ExternalRef != State.ExternalRef
                    || value.Id != State.Id
                    || value.SubsystemExternalId != State.SubsystemExternalId
                    || value.SubsystemId != State.SubsystemId)
                {
                    // State is replaced before the event is raised, so a handler that reads State
                    // sees the new value.
                    State = value;

                    if (OnProcessUpdate != null)
                        OnProcessUpdate(this, new EventEventArgs(value));
                }
            }
        }
        #endregion Methods
    }
}
