/*
 * Event arguments carrying a boolean payload; the parameterless constructor sets it to false.
 */
namespace ZENLETIX.SimplSharp.Library.Components.EventArguments
{
    public class BooleanEventArgs : GenericEventArgs<bool>
    {
        public BooleanEventArgs()
            : base(false)
        {
        }

        public BooleanEventArgs(bool Payload)
            : base(Payload)
        {
        }
    }
}
