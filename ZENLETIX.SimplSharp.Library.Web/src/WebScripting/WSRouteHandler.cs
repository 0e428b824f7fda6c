using System.Runtime.CompilerServices;
using Crestron.SimplSharp;
using Crestron.SimplSharp.WebScripting;

namespace ZENLETIX.SimplSharp.Library.Web.WebScripting
{
    /// <summary>
    /// A delegate that handles when a factory route is processed.
    /// </summary>
    /// <param name="sender">The sender of this event.</param>
    /// <param name="context">The HttpCwsContext associated with this ProcessRequest.</param>
    public delegate void ProcessResponseHandler(object sender, HttpCwsContext context);

    /// <summary>
    /// Represents a Route Handler for a IHttpCwsHandler.
    /// </summary>
    public class WSRouteHandler : IHttpCwsHandler
    {
        #region Member Variables

        ProcessResponseHandler m_odrEventProcessRequest;

        #endregion

        #region Events

        /// <summary>
        /// Subscribe to receive a notification when a Factory Route is called.
        /// </summary>
        public event ProcessResponseHandler OnProcessResonse
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // cannot lose a handler while the delegate is being recombined.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_odrEventProcessRequest += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_odrEventProcessRequest -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method is called automatically when the CWS routes are called.
        /// Process notifications for any observers.
        /// </summary>
        /// <param name="context">The HttpCwsContext associated with this ProcessRequest.</param>
        public void ProcessRequest(HttpCwsContext context)
        {
            // When no handler is subscribed, the context is left untouched and no response is
            // written here. Otherwise the handlers run in subscription order on the calling
            // thread.
            if (m_odrEventProcessRequest != null)
                m_odrEventProcessRequest(this, context);
        }

        #endregion
    }
}
