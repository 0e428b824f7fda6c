/*
 * Event arguments carrying a digital value as a ushort payload, set to 0 when none is given.
 */
namespace ZENLETIX.SimplSharp.Library.Components.EventArguments
{
    public class DigitalEventArgs : GenericEventArgs<ushort>
    {
        public DigitalEventArgs()
            : base(0)
        {
        }

        public DigitalEventArgs(ushort Payload)
            : base(Payload)
        {
        }
    }
}
