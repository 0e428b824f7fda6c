/*
 * Carries a VariableInfo as event arguments in the same way; the parameterless constructor passes
 * a null payload to the base.
 */
using ZENLETIX.SimplSharp.Library.Components.EventArguments;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Events
{
    public class VariableEventArgs : GenericEventArgs<VariableInfo>
    {
        public VariableEventArgs()
            : base(null)
        {
        }

        public VariableEventArgs(VariableInfo State)
            : base(State)
        {
        }
    }
}
