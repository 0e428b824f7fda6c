using System;
using GarveLio.ISAAC.CommLib.IsaacSupport;
using ZENLETIX.SimplSharp.Library.Web.Http;

namespace GarveLio.ISAAC.CommLib.IsaacSupport
{
    /// <summary>
    /// No special features - Ancestor - Generic Class
    /// </summary>
    public class IsaacInputString : IsaacInputGeneric<String>
    {
        /// <summary>
        /// Adds nothing to the generic base; it only fixes the input type to String.
        /// </summary>
        public IsaacInputString()
            : base()
        {
        }

    }
}
