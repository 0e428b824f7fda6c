namespace GarveLio.ISAAC.CommLib.ProtocolSupport
{
    // Variable types defined here to match the Link Processor.
    public enum VariableTypes
    {
        /// <summary>
        /// NoValue is zero, so an unset VariableTypes field reads as NoValue.
        /// </summary>
        NoValue   = 0,
        Analog    = 1,
        Digital   = 2, 
        Serial    = 3, 
    }
}
