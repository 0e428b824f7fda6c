/*
 * Holds the last known value of a component property and updates it from the raw string form. Each
 * concrete state parses the string to its type in UpdateState and stores it. It raises
 * OnProcessUpdate only for the first value or for a value that differs from the stored one. Value
 * types are wrapped as nullables, so a null State means no value has arrived yet. IsInitialized
 * reports this, and Reinitialize restores it when no initial state was given.
 */
using System;
using ZENLETIX.SimplSharp.Library.Components.EventArguments;

namespace ZENLETIX.SimplSharp.Library.Components.States
{
    public abstract class ComponentState<T> : IComponentState<T>
    {
        private T _State;
        public T State { get { return _State; } protected set { _State = value; } }

        /// <summary>
        /// Private auto-property that serves as the backing store for InitialState.
        /// </summary>
        private T _InitialState { get; set; }
        public T InitialState { get { return _InitialState; } private set { _InitialState = value; } }

        /// <summary>
        /// default(T) is null for the nullable and string types the subclasses use, so a new state
        /// reads as not initialized.
        /// </summary>
        public ComponentState()
        {
            this.State = default(T);
            this.InitialState = default(T);
        }

        /// <summary>
        /// InitialState stays at default, so Reinitialize sets State back to null for these
        /// subclasses.
        /// </summary>
        public ComponentState(T state)
        {
            this.State = state;
            this.InitialState = default(T);
        }

        public ComponentState(T state, T initialState)
        {
            this.State = state;
            this.InitialState = initialState;
        }

        public abstract void UpdateState(string value);

        public bool IsInitialized()
        {
            // For the nullable subclasses this is the same as State.HasValue.
            return !(State == null);
        }

        public void Reinitialize()
        {
            // With no initial state this gives null, so IsInitialized turns false and the next
            // UpdateState raises the event again.
            this.State = (InitialState != null ? InitialState : default(T));
        }
    }

    public class BooleanComponentState : ComponentState<bool?>, IComponentState<bool?>
    {
        public event BooleanEventHandler OnProcessUpdate;

        public BooleanComponentState()
            : base()
        {
        }

        public BooleanComponentState(bool state)
            : base(state)
        {
        }

        public BooleanComponentState(bool state, bool initialState)
            : base(state, initialState)
        {
        }

        public override void UpdateState(string value)
        {
            // Any nonzero number counts as true, e.g. "2" gives true and "0" gives false. Text
            // that is not a number from 0 to 65535 throws, and null converts to 0.
            bool current = System.Convert.ToUInt16(value) > 0;

            // Raises the event on the first value even when it is false, and after that only on a
            // change, so "1" sent twice raises one event.
            if (!this.State.HasValue || !current.Equals(this.State))
            {
                // State is assigned before the event is raised, so handlers that read the sender's
                // State see the new value.
                this.State = current;

                if (OnProcessUpdate != null)
                {
                    OnProcessUpdate(this, new BooleanEventArgs(current));
                }
            }
        }
    }

    public class SignedAnalogComponentState : ComponentState<short?>, IComponentState<short?>
    {
        public event SignedAnalogEventHandler OnProcessUpdate;

        public SignedAnalogComponentState()
            : base()
        {
        }

        public SignedAnalogComponentState(short state)
            : base(state)
        {
        }

        public SignedAnalogComponentState(short state, short initialState)
            : base(state, initialState)
        {
        }

        public override void UpdateState(string value)
        {
            // Accepts -32768 to 32767; text outside that range throws OverflowException, and null
            // converts to 0.
            short current = System.Convert.ToInt16(value);

            // Raises the event only on the first value or a change, as the boolean state does.
            if (!this.State.HasValue || !current.Equals(this.State))
            {
                this.State = current;

                if (OnProcessUpdate != null)
                {
                    OnProcessUpdate(this, new SignedAnalogEventArgs(current));
                }
            }
        }
    }

    public class AnalogComponentState : ComponentState<ushort?>, IComponentState<ushort?>
    {
        public event AnalogEventHandler OnProcessUpdate;

        public AnalogComponentState()
            : base()
        {
        }

        public AnalogComponentState(ushort state)
            : base(state)
        {
        }

        public AnalogComponentState(ushort state, ushort initialState)
            : base(state, initialState)
        {
        }

        public override void UpdateState(string value)
        {
            // Accepts 0 to 65535; text such as "-1" or "70000" throws OverflowException.
            ushort current = System.Convert.ToUInt16(value);

            if (!this.State.HasValue || !current.Equals(this.State))
            {
                this.State = current;

                if (OnProcessUpdate != null)
                {
                    OnProcessUpdate(this, new AnalogEventArgs(current));
                }
            }
        }
    }

    public class StringComponentState : ComponentState<string>
    {
        public event StringEventHandler OnProcessUpdate;

        public StringComponentState()
            : base()
        {
        }

        public StringComponentState(string state)
            : base(state)
        {
        }

        public StringComponentState(string state, string initialState)
            : base(state, initialState)
        {
        }

        public override void UpdateState(string value)
        {
            // Null or empty input is ignored, so UpdateState can never clear a string state to
            // empty.
            if (!string.IsNullOrEmpty(value))
            {
                string current = value;

                // string.Equals is an ordinal, case-sensitive comparison, so "On" followed by "ON"
                // raises two events.
                if (this.State == null || !current.Equals(this.State))
                {
                    this.State = current;

                    if (OnProcessUpdate != null)
                    {
                        OnProcessUpdate(this, new StringEventArgs(current));
                    }
                }
            }
        }
    }
}
