using Crestron.SimplSharp.Net.Http;

namespace ZENLETIX.SimplSharp.Library.Web.Http
{
    /// <summary>
    /// Represents HTTP request information.
    /// </summary>
    public class HttpRequest : HttpClientRequest
    {
        #region Member Variables

        string m_strContent = string.Empty;
        /// <summary>
        /// UserState is never read by this class; it only carries caller data along with the
        /// request.
        /// </summary>
        object m_objUserState = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an instance of the HttpRequest.
        /// </summary>
        public HttpRequest()
            : base()
        {
            // Content is reset to empty here as well as at the field, but the setter does no
            // check, so null can still be assigned later.
            Content = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the content of the HTTP request.
        /// </summary>
        public string Content
        {
            get { return m_strContent; }
            set { m_strContent = value; }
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
