/*
 * Event argument types that each carry a single payload, which is set only by the constructor; the
 * subclasses fix the payload type to string or ushort.
 */
namespace ZENLETIX.SimplSharp.Library.Components.EventArguments
{
    public class GenericEventArgs<T> : System.EventArgs
    {
        private T _Payload;
        /// <summary>
        /// The setter is private, so the payload cannot change after construction.
        /// </summary>
        public T Payload { get { return _Payload; } private set { _Payload = value; } }

        public GenericEventArgs(T Payload)
        {
            this.Payload = Payload;
        }
    }

    public class StringEventArgs : GenericEventArgs<string>
    {
        /// <summary>
        /// The parameterless form leaves the payload null.
        /// </summary>
        public StringEventArgs()
            : base(null)
        {
        }

        public StringEventArgs(string Payload)
            : base(Payload)
        {
        }
    }

    public class AnalogEventArgs : GenericEventArgs<ushort>
    {
        /// <summary>
        /// The parameterless form sets the payload to 0.
        /// </summary>
        public AnalogEventArgs()
            : base(0)
        {
        }

        public AnalogEventArgs(ushort Payload)
            : base(Payload)
        {
        }
    }
}
