namespace GarveLio.ISAAC.CommLib.IsaacSupport
{
    /// <summary>
    /// No special features - Ancestor - Generic Class
    /// </summary>
    public class IsaacInputAnalog : IsaacInputGeneric<ushort>
    {
        /// <summary>
        /// Holds ushort values. All behaviour comes from IsaacInputGeneric.
        /// </summary>
        public IsaacInputAnalog()
            : base()
        {
        }
    }
}
