using System;

namespace GarveLio.ISAAC.CommLib.IsaacSupport
{
    /// <summary>
    /// Holds a value set from SIMPL until the processor pushes it to ISAAC
    /// </summary>
    public class IsaacInputGeneric<T> : IIsaacInput
    {
        private T _Value;
        /// <summary>
        /// Starts true, so nothing is pending until the first assignment.
        /// </summary>
        private bool updated = true;

        public T Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                LastSetTime = DateTime.Now;
                // Any assignment marks the value pending, even when it is the same value as
                // before.
                updated = false;
            }
        }

        public DateTime LastSetTime { get; private set; }

        public DateTime LastUpdatedTime { get; private set; }

        // True while no value has been set since the last ProcessValue
        public Boolean IsUpdated()
        {
            return updated;
        }

        /// <summary>
        /// Clears the pending flag and stamps LastUpdatedTime before returning the value.
        /// </summary>
        public T ProcessValue()
        {
            LastUpdatedTime = DateTime.Now;
            updated = true;
            return Value;
        }
    }
}
