/*
 * Delegate and event arguments that carry a ushort communication state to handlers.
 */
using Crestron.SimplSharp;
using ZENLETIX.SimplSharp.Library.Components.EventArguments;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void CommunicatingEventHandler(object sender, CommunicatingEventArgs args);

    public class CommunicatingEventArgs : GenericEventArgs<ushort>
    {
        /// <summary>
        /// Without an argument, the state passed to the base is 0.
        /// </summary>
        public CommunicatingEventArgs()
            : base(0)
        {
        }

        public CommunicatingEventArgs(ushort State)
            : base(State)
        {
        }
    }
}
