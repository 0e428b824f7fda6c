/*
 * Keeps the latest VariableInfo for one variable and raises OnProcessUpdate only when an incoming
 * value differs from the stored one. A JSON string is deserialized into a VariableInfo and handed
 * to the typed overload. That overload replaces State on the first arrival, or when any of six
 * compared fields has changed. Subscribers receive the new VariableInfo wrapped in
 * VariableEventArgs.
 */
using ZENLETIX.SimplSharp.Library.Components.States;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.ComponentStates
{
    /// <summary>
    /// Holds the current state of a variable.
    /// </summary>
    public class VariableComponentState : ComponentState<VariableInfo>
    {
        #region Events
        public event VariableInfoEventHandler OnProcessUpdate;
        #endregion Events

        #region Properties
        #endregion Properties

        #region Variables
        #endregion Variables

        #region Constructors
        public VariableComponentState() : base()
        {
        }

        public VariableComponentState(VariableInfo state)
            : base(state)
        {
        }

        public VariableComponentState(VariableInfo state, VariableInfo initialState)
            : base(state, initialState)
        {
        }

        #endregion Constructors

        #region Methods
        public override void UpdateState(string value)
        {
            // A null deserialization result is passed on and dropped by the typed overload.
            var response = JsonConvert.DeserializeObject<VariableInfo>(value);
            UpdateState(response);
        }

        public void UpdateState(VariableInfo value)
        {
            // Null input leaves State untouched and raises no event.
            if (value != null)
            {
                // The first non-null value always becomes the state and is always announced,
                // whatever its contents.
                if (State == null)
                {
                    State = value;

                    if (OnProcessUpdate != null)
                        OnProcessUpdate(this, new VariableEventArgs(value));
                }
                else if (value.Description != State.Description
                    || value.DisplayName != State.DisplayName
                    || value.Id != State.Id
                    || value.LastValue != State.LastValue
                    || value.SubsystemExternalId != State.SubsystemExternalId
                    || value.SubsystemId != State.SubsystemId)
                {
                    State = value;

                    if (OnProcessUpdate != null)
                        OnProcessUpdate(this, new VariableEventArgs(value));
                }
            }
        }
        #endregion Methods
    }
}
