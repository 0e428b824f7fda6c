using System.Linq;

namespace ZENLETIX.SimplSharp.Library.Web.Common
{
    /// <summary>
    /// A delegate that handles events from responses from HTTP requests.
    /// </summary>
    /// <param name="response">The HTTP response object containing information about the request and result.</param>
    public delegate void HttpResponseHandler(HttpResponse response);

    /// <summary>
    /// Represents HTTP response information.
    /// </summary>
    public class HttpResponse
    {
        #region Member Variables

        /// <summary>
        /// Success starts false, so a response that is never filled in reads as a failure.
        /// </summary>
        bool m_blnSuccess = false;
        /// <summary>
        /// int.MinValue marks that no code was set, which keeps it apart from any real status,
        /// including 0.
        /// </summary>
        int m_intCode = int.MinValue;
        /// <summary>
        /// Data and ErrorMessage start empty rather than null, but the setters accept null, so
        /// readers cannot assume they are non-null.
        /// </summary>
        string m_strData = string.Empty;
        string m_strErrorMessage = string.Empty;
        object m_objUserState = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the performed HTTP request was an utter success.
        /// </summary>
        public bool Success
        {
            get { return m_blnSuccess; }
            set { m_blnSuccess = value; }
        }

        /// <summary>
        /// Gets or sets the HTTP return code of an HTTP response. Normally, if Success is true it means that HTTP Code was 200: OK.
        /// </summary>
        public int Code
        {
            get { return m_intCode; }
            set { m_intCode = value; }
        }

        /// <summary>
        /// Gets or sets the data returned in the HTTP response, if any.
        /// </summary>
        public string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }

        /// <summary>
        /// Gets or sets the error message returned by the Http response, if any.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_strErrorMessage; }
            set { m_strErrorMessage = value; }
        }

        /// <summary>
        /// Gets or sets user state information corresponding to this response.
        /// </summary>
        public object UserState
        {
            get { return m_objUserState; }
            set { m_objUserState = value; }
        }

        #endregion
    }
}
