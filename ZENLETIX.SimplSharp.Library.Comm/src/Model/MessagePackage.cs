namespace ZENLETIX.SimplSharp.Library.Comm.Model
{
    /// <summary>
    /// Container to hold a message and who sent it
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MessagePackage<T>
    {
        /// <summary>
        /// Property to hold the Sender, type does define this
        /// </summary>
        public object Sender                                { get; set; }

        /// <summary>
        /// Property to hold the Message
        /// </summary>
        public T Message                                    { get; set; }
    }
}
