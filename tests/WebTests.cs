/*
 * Tests the HTTP and HTTPS request utilities against local servers, and also host-name resolution
 * and the web-scripting route handler. Synchronous calls are checked directly. Asynchronous calls
 * go through Await, which turns the response callback into a task and waits on it. Failure cases
 * cover error statuses, a port with no listener and a self-signed certificate, and the
 * asynchronous cases expect UserState back in every answer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Crestron.SimplSharp.WebScripting;
using Xunit;
using ZENLETIX.SimplSharp.Library.Web.Common;
using ZENLETIX.SimplSharp.Library.Web.Http;
using ZENLETIX.SimplSharp.Library.Web.Https;
using ZENLETIX.SimplSharp.Library.Web.Utilities;
using ZENLETIX.SimplSharp.Library.Web.WebScripting;
using RequestType = Crestron.SimplSharp.Net.Http.RequestType;

namespace Tests
{
    public class WebTests
    {
        /// <summary>
        /// Builds the request through the library's own Url.Parse, so URL parsing is exercised by
        /// every test that uses this helper.
        /// </summary>
        static HttpRequest Request(string url, RequestType type, string content)
        {
            HttpRequest request = new HttpRequest();
            request.Url.Parse(url);
            request.RequestType = type;
            request.Content = content;
            return request;
        }

        /// <summary>
        /// TrySetResult keeps a second callback from throwing, and the 15 s wait fails the test if
        /// no callback ever arrives.
        /// </summary>
        static HttpResponse Await(Action<HttpResponseHandler> perform)
        {
            TaskCompletionSource<HttpResponse> done = new TaskCompletionSource<HttpResponse>();
            perform(response => done.TrySetResult(response));
            Assert.True(done.Task.Wait(15000));
            return done.Task.Result;
        }

        [Fact]
        public void HttpRequestUtil_PerformRequest_AnswersBodyPostContentAndErrors()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                HttpResponse ok = HttpRequestUtil.PerformRequest(Request(server.Url("/hello"), RequestType.Get, ""));
                Assert.True(ok.Success);
                Assert.Equal(200, ok.Code);
                // The loopback server answers the method and path for ordinary routes, so this
                // checks the verb and path that were sent.
                Assert.Equal("GET /hello", ok.Data);

                HttpResponse echo = HttpRequestUtil.PerformRequest(Request(server.Url("/echo"), RequestType.Post, "{\"a\":1}"));
                Assert.Equal("{\"a\":1}", echo.Data);

                HttpResponse missing = HttpRequestUtil.PerformRequest(Request(server.Url("/missing"), RequestType.Get, ""));
                Assert.False(missing.Success);
                Assert.Equal(404, missing.Code);
                // For a non-success status the body is expected in ErrorMessage rather than in
                // Data.
                Assert.Equal("not here", missing.ErrorMessage);

                HttpResponse timedOut = HttpRequestUtil.PerformRequest(Request(server.Url("/gateway"), RequestType.Get, ""));
                Assert.False(timedOut.Success);
                Assert.Equal(504, timedOut.Code);
                Assert.Equal("too slow", timedOut.ErrorMessage);
            }

            // Nothing listens on a freshly freed port, so the connection fails; only a non-empty
            // message is required, not a code.
            HttpResponse none = HttpRequestUtil.PerformRequest(Request("http://127.0.0.1:" + LoopbackServer.FreePort() + "/", RequestType.Get, ""));
            Assert.False(none.Success);
            Assert.NotEmpty(none.ErrorMessage);
        }

        [Fact]
        public void HttpRequestUtil_PerformRequestAsync_HandsBackAnswerAndUserState()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                HttpRequest request = Request(server.Url("/echo"), RequestType.Put, "payload");
                // UserState must be carried unchanged to the response; it is checked here with a
                // string and below with an int.
                request.UserState = "mine";
                HttpResponse ok = Await(callback => HttpRequestUtil.PerformRequestAsync(request, callback));
                Assert.True(ok.Success);
                Assert.Equal("payload", ok.Data);
                Assert.Equal("mine", ok.UserState);

                HttpResponse missing = Await(callback => HttpRequestUtil.PerformRequestAsync(Request(server.Url("/missing"), RequestType.Get, ""), callback));
                Assert.False(missing.Success);
                Assert.Equal("not here", missing.ErrorMessage);

                HttpResponse timedOut = Await(callback => HttpRequestUtil.PerformRequestAsync(Request(server.Url("/gateway"), RequestType.Get, ""), callback));
                Assert.False(timedOut.Success);
                Assert.Equal("too slow", timedOut.ErrorMessage);
            }

            HttpRequest lost = Request("http://127.0.0.1:" + LoopbackServer.FreePort() + "/", RequestType.Get, "");
            lost.UserState = 42;
            HttpResponse none = Await(callback => HttpRequestUtil.PerformRequestAsync(lost, callback));
            Assert.False(none.Success);
            Assert.NotEmpty(none.ErrorMessage);
            Assert.Equal(42, none.UserState);
        }

        [Fact]
        public void HttpsRequestUtil_RefusesAServerTheMachineDoesNotTrust()
        {
            // Port 0 lets the OS choose the port; stopping the listener at the end makes
            // AcceptTcpClientAsync throw, which ends the accept loop.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (RSA key = RSA.Create(2048))
            using (X509Certificate2 certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                Task.Run(async () =>
                {
                    while (true)
                    {
                        TcpClient client;
                        try { client = await listener.AcceptTcpClientAsync(); }
                        catch (Exception) { return; }
                        // Handshake failures are expected when the client refuses the certificate;
                        // they are swallowed so the loop keeps accepting the next attempt.
                        try
                        {
                            SslStream tls = new SslStream(client.GetStream());
                            tls.AuthenticateAsServer(certificate);
                            tls.Read(new byte[4096], 0, 4096);
                            tls.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"));
                        }
                        catch (Exception) { }
                        client.Close();
                    }
                });

                // localhost matches the certificate's CN, so a name mismatch cannot be what causes
                // the refusal.
                string url = "https://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                HttpsRequest request = new HttpsRequest();
                request.Url.Parse(url);
                Assert.False(HttpsRequestUtil.PerformRequest(request).Success);

                HttpsRequest asyncRequest = new HttpsRequest();
                asyncRequest.Url.Parse(url);
                asyncRequest.UserState = "tls";
                HttpResponse refused = Await(callback => HttpsRequestUtil.PerformRequestAsync(asyncRequest, callback));
                Assert.False(refused.Success);
                Assert.Equal("tls", refused.UserState);
            }
            listener.Stop();
        }

        [Fact]
        public void IPHelper_ResolvesLocalhostToLoopbackAndAnUnknownNameToEmpty()
        {
            Assert.True(IPAddress.IsLoopback(IPAddress.Parse(IPHelper.ResolveHostName("localhost"))));
            // The .invalid top-level domain is reserved and never resolves, so an empty string is
            // expected rather than an exception.
            Assert.Equal(string.Empty, IPHelper.ResolveHostName("no-such-host.invalid"));
        }

        [Fact]
        public void WSRouteHandler_HandsTheContextToEverySubscriber()
        {
            WSRouteHandler handler = new WSRouteHandler();
            List<HttpCwsContext> seen = new List<HttpCwsContext>();
            // Two subscribers are added so the test can check that each one receives the same
            // context object once.
            handler.OnProcessResonse += (sender, context) => seen.Add(context);
            handler.OnProcessResonse += (sender, context) => seen.Add(context);
            HttpCwsContext request = new HttpCwsContext();

            handler.ProcessRequest(request);

            Assert.Equal(new[] { request, request }, seen);
        }
    }
}
