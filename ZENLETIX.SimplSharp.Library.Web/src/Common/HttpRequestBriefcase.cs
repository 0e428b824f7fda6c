namespace ZENLETIX.SimplSharp.Library.Web.Common
{
    /// <summary>
    /// Represents HTTP request briefcase information.
    /// </summary>
    public class HttpRequestBriefcase
    {
        #region Member Variables

        /// <summary>
        /// Both fields start null and nothing here invokes Callback, so any code that calls it has
        /// to check for null first.
        /// </summary>
        HttpResponseHandler m_resHandle = null;
        object m_objUserState = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the response handle information corresponding to this request.
        /// </summary>
        public HttpResponseHandler Callback
        {
            get { return m_resHandle; }
            set { m_resHandle = value; }
        }

        /// <summary>
        /// Gets or sets user state information corresponding to this request.
        /// </summary>
        public object UserState
        {
            get { return m_objUserState; }
            set { m_objUserState = value; }
        }

        #endregion
    }
}
