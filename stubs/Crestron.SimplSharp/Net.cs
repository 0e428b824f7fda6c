// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp.Net.Http and .Net.Https): HTTP and HTTPS clients
// making real requests over System.Net.Http.
using System;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading.Tasks;
using Crestron.SimplSharp.CrestronIO;

namespace Crestron.SimplSharp.Net.Http
{
    public enum RequestType { Get, Post, Put, Delete }

    public enum HTTP_CALLBACK_ERROR { COMPLETED, UNKNOWN_ERROR }

    public class UrlParser
    {
        private string url = string.Empty;

        /// <summary>
        /// Keeps the whole string without parsing it, unlike Crestron's UrlParser, which splits a
        /// URL into parts such as host, port and path.
        /// </summary>
        public void Parse(string url)
        {
            this.url = url;
        }

        public override string ToString()
        {
            return url;
        }
    }

    public class HttpHeaders
    {
        /// <summary>
        /// Only the content type is carried in this stub, whereas Crestron's request headers can
        /// hold any header.
        /// </summary>
        public string ContentType { get; set; }
    }

    public class HttpClientRequest
    {
        public UrlParser Url { get; private set; } = new UrlParser();
        public RequestType RequestType { get; set; }
        public HttpHeaders Header { get; private set; } = new HttpHeaders();
        public MemoryStream ContentStream { get; set; }
    }

    public class HttpClientResponse
    {
        public int Code { get; internal set; }
        public System.IO.Stream ContentStream { get; internal set; } = new MemoryStream();
    }

    public class HttpException : Exception
    {
        public HttpException(string message, HttpClientResponse response)
            : base(message)
        {
            Response = response;
        }

        public HttpClientResponse Response { get; private set; }
    }

    public class HttpClient : IDisposable
    {
        public int Timeout { get; set; } = 30;
        public bool TimeoutEnabled { get; set; }
        public bool KeepAlive { get; set; } = true;

        internal bool Redirect = true;
        internal bool VerifyHost = true;
        internal bool VerifyPeer = true;

        /// <summary>Sends the request and answers with the response, whatever its status; throws HttpException where no answer came.</summary>
        public HttpClientResponse Dispatch(HttpClientRequest request)
        {
            return Send<HttpClientResponse>(Prepare(request));
        }

        /// <summary>Sends the request and calls back on another thread: COMPLETED with any answer, UNKNOWN_ERROR where none came.</summary>
        public void DispatchAsyncEx(HttpClientRequest request, Action<HttpClientResponse, HTTP_CALLBACK_ERROR, object> callback, object userState)
        {
            DispatchAsync(request, callback, HTTP_CALLBACK_ERROR.COMPLETED, HTTP_CALLBACK_ERROR.UNKNOWN_ERROR, userState);
        }

        internal void DispatchAsync<T, E>(HttpClientRequest request, Action<T, E, object> callback, E completed, E failed, object userState)
            where T : HttpClientResponse, new()
        {
            System.Net.Http.HttpRequestMessage message = Prepare(request);

            Task.Run(() =>
            {
                T response;
                try
                {
                    response = Send<T>(message);
                }
                catch (HttpException)
                {
                    callback(new T(), failed, userState);
                    return;
                }
                callback(response, completed, userState);
            });
        }

        internal System.Net.Http.HttpRequestMessage Prepare(HttpClientRequest request)
        {
            System.Net.Http.HttpRequestMessage message = new System.Net.Http.HttpRequestMessage(
                new System.Net.Http.HttpMethod(request.RequestType.ToString().ToUpperInvariant()), request.Url.ToString());

            message.Headers.ConnectionClose = !KeepAlive;

            if (request.ContentStream != null && request.ContentStream.Length > 0)
            {
                message.Content = new System.Net.Http.ByteArrayContent(request.ContentStream.ToArray());
                if (!string.IsNullOrEmpty(request.Header.ContentType))
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.Header.ContentType);
            }

            return message;
        }

        internal T Send<T>(System.Net.Http.HttpRequestMessage message) where T : HttpClientResponse, new()
        {
            System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler { AllowAutoRedirect = Redirect };

            if (!VerifyPeer)
                handler.ServerCertificateCustomValidationCallback = (m, c, ch, errors) => true;
            else if (!VerifyHost)
                handler.ServerCertificateCustomValidationCallback = (m, c, ch, errors) => (errors & ~SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.None;

            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler))
            {
                client.Timeout = TimeoutEnabled ? TimeSpan.FromSeconds(Timeout) : System.Threading.Timeout.InfiniteTimeSpan;

                try
                {
                    using (System.Net.Http.HttpResponseMessage answer = client.Send(message))
                    {
                        MemoryStream content = new MemoryStream();
                        answer.Content.ReadAsStream().CopyTo(content);
                        content.Position = 0;

                        return new T { Code = (int)answer.StatusCode, ContentStream = content };
                    }
                }
                catch (Exception e)
                {
                    throw new HttpException(e.Message, null);
                }
            }
        }

        /// <summary>
        /// Empty here, because Send builds and disposes its own System.Net.Http client for each
        /// request, so nothing is held between calls.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Crestron.SimplSharp.Net.Https
{
    using Crestron.SimplSharp.Net.Http;

    public enum HTTPS_CALLBACK_ERROR { COMPLETED, UNKNOWN_ERROR }

    public class HttpsClientRequest : HttpClientRequest
    {
    }

    public class HttpsClientResponse : HttpClientResponse
    {
    }

    public class HttpsClient : HttpClient
    {
        public bool AllowAutoRedirect { get { return Redirect; } set { Redirect = value; } }
        public bool HostVerification { get { return VerifyHost; } set { VerifyHost = value; } }
        public bool PeerVerification { get { return VerifyPeer; } set { VerifyPeer = value; } }

        public HttpsClientResponse Dispatch(HttpsClientRequest request)
        {
            return Send<HttpsClientResponse>(Prepare(request));
        }

        public void DispatchAsyncEx(HttpsClientRequest request, Action<HttpsClientResponse, HTTPS_CALLBACK_ERROR, object> callback, object userState)
        {
            DispatchAsync(request, callback, HTTPS_CALLBACK_ERROR.COMPLETED, HTTPS_CALLBACK_ERROR.UNKNOWN_ERROR, userState);
        }
    }
}
