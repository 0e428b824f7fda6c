using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.ProtocolSupport
{
    // Pin levels are defined to match the Processor API.  0 is
    // not currently in use.
    public enum PinAccessTypes
    {            
        /// <summary>
        /// Unused is zero, so an unset PinAccessTypes field reads as Unused.
        /// </summary>
        Unused   = 0,
        Level1   = 1,     
        Level2   = 2, 
        Level3   = 3, 
    }
}
