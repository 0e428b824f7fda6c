/*
 * Wraps a single string payload in the library's generic event arguments; the parameterless
 * constructor supplies an empty string instead of null.
 */
using System;
using ZENLETIX.SimplSharp.Library.Components.EventArguments;

namespace GarveLio.ISAAC.CommLib.Events
{
    public class DebugEventArgs : GenericEventArgs<String>
    {
        public DebugEventArgs()
            : base(String.Empty)
        {
        }

        public DebugEventArgs(String Payload)
            : base(Payload)
        {
        }
    }
}
