using System;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.Components.Interfaces
{
    // Needed by WebX216SipPanelPro to receive authentication response.  We
    // define the interface here to avoid having to create another package.
    public interface IPinAuthenticationComponent
    {
        string UserId { get; }
        string UserPin { get; }
        Boolean IsBusy { get; }
        PinAccessTypes PinLevel { get; }

        /// <summary>
        /// The result arrives as a bare int code, not as a PinAccessTypes value.
        /// </summary>
        void ProcessAuthenticationResponse(int ResponseCode);
    }
}
