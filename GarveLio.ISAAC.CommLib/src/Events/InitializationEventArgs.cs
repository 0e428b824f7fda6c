/*
 * Carries an initialization state as a ushort, and the parameterless constructor sets it to 0.
 */
using ZENLETIX.SimplSharp.Library.Components.EventArguments;
using ZENLETIX.SimplSharp.Library.Web.Http;

namespace GarveLio.ISAAC.CommLib.Events
{
    public class InitializationEventArgs : GenericEventArgs<ushort>
    {
        #region Constructors
        public InitializationEventArgs()
            : base(0)
        {
        }

        public InitializationEventArgs(ushort State)
            : base(State)
        {
        }
        #endregion Constructors
    }
}
