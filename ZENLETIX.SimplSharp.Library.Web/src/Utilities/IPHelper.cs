using Crestron.SimplSharp;

namespace ZENLETIX.SimplSharp.Library.Web.Utilities
{
    /// <summary>
    /// Tries to resolve a host an IP address.
    /// </summary>
    public class IPHelper
    {
        #region Methods

        /// <summary>
        /// Tries to resolve a host an IP address.
        /// </summary>
        /// <param name="HostName">The host to resolve.</param>
        public static string ResolveHostName(string HostName)
        {
            // Any exception from the lookup is swallowed, so a failure and a host with no
            // addresses both return an empty string.
            try
            {
                IPHostEntry result = Dns.GetHostEntry(HostName);

                if (result != null && result.AddressList.Length > 0)
                {
                    // Only the first address in the list is returned, and any others are ignored.
                    return result.AddressList[0].ToString();
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        #endregion
    }
}
