namespace GarveLio.ISAAC.CommLib.ProtocolSupport
{
    // Log types enumerated.  These values match the API spec for the
    // Link Processor.
    public enum LogTypes
    {
        /// <summary>
        /// Severity rises with the value, from 0 Info to 3 Critical.
        /// </summary>
        Info      = 0,   // Show in Green     
        Moderate  = 1,   // Show in Yellow  
        Important = 2,   // Show in Red 
        Critical  = 3    // Flash in Red  
    }
}
