/*
 * Event arguments carrying a signed 16-bit analog payload; the parameterless constructor sets it
 * to 0.
 */
namespace ZENLETIX.SimplSharp.Library.Components.EventArguments
{
    public class SignedAnalogEventArgs : GenericEventArgs<short>
    {
        public SignedAnalogEventArgs()
            : base(0)
        {
        }

        public SignedAnalogEventArgs(short Payload)
            : base(Payload)
        {
        }
    }
}
