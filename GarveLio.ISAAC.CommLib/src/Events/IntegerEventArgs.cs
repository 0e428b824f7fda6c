/*
 * Delegate and event arguments that carry a single int payload to handlers.
 */
using Crestron.SimplSharp;
using ZENLETIX.SimplSharp.Library.Components.EventArguments;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void IntegerEventHandler(object sender, IntegerEventArgs args);

    public class IntegerEventArgs : GenericEventArgs<int>
    {
        /// <summary>
        /// The parameterless constructor sets the payload to 0.
        /// </summary>
        public IntegerEventArgs()
            : base(0)
        {
        }

        public IntegerEventArgs(int Payload)
            : base(Payload)
        {
        }
    }
}
