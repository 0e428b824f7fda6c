/*
 * Sends HTTP requests through the Crestron HttpClient and turns every outcome into the library's
 * HttpResponse. PerformRequest returns that response directly; PerformRequestAsync delivers it to
 * a caller's handler. The async path packs the handler and the request's UserState into an
 * HttpRequestBriefcase and passes it to DispatchAsyncEx as the state object. OnTransferResponse
 * unpacks it when the transfer ends, so the handler gets its own UserState back. Both paths write
 * the request's string Content into a fresh MemoryStream before dispatch, and only a 200 status
 * counts as success. Failures are reported as data rather than thrown: Success is false, Code
 * holds the status or int.MinValue when none is known, and ErrorMessage carries the body or
 * exception text.
 */
using System;
using System.Text.RegularExpressions;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;
using Crestron.SimplSharp.Net.Http;
using Crestron.SimplSharp.Net.Https;
using ZENLETIX.SimplSharp.Library.Web.Common;

namespace ZENLETIX.SimplSharp.Library.Web.Http
{
    /// <summary>
    /// Performs HTTP requests.
    /// </summary>
    public class HttpRequestUtil
    {
        #region Methods

        #region Perform Request (Async)

        /// <summary>
        /// Performs an Asynchronous HTTP request.
        /// </summary>
        /// <param name="request">The HTTP request.</param>
        /// <param name="OnHttpResponse">The event handler that will be called when the HTTP response is received.</param>
        public static void PerformRequestAsync(HttpRequest request, HttpResponseHandler OnHttpResponse)
        {
            // Built up front so the catch blocks below can report a synchronous failure to the
            // same handler that the async callback would use.
            HttpResponse response = new HttpResponse();
            HttpRequestBriefcase briefcase = new HttpRequestBriefcase();

            // The briefcase is the only link between this call and OnTransferResponse; it travels
            // as the DispatchAsyncEx state object.
            briefcase.Callback = OnHttpResponse;
            briefcase.UserState = request.UserState;

            // Not wrapped in using, because the client must outlive this method while the transfer
            // runs. It is disposed in the completion lambda after OnTransferResponse, or in a
            // catch block below.
            HttpClient client = new HttpClient();

            // Every request gets a timeout of 10 with timeouts switched on and keep-alive off, so
            // no connection is reused between calls.
            client.Timeout = 10;
            client.TimeoutEnabled = true;
            client.KeepAlive = false;

            try
            {
                // A new stream replaces any ContentStream already on the request, so Content is
                // the only body sent.
                request.ContentStream = new MemoryStream();
                StreamWriter wterContent = new StreamWriter(request.ContentStream);

                // With empty Content nothing is written, and the empty stream is dispatched as it
                // is.
                if (request.Content.Length > 0)
                {
                    wterContent.Write(request.Content);
                    wterContent.Flush();
                    // Flush pushes the buffered text into the stream and the seek rewinds it;
                    // without the rewind, reading would start at the end of the stream and find no
                    // body.
                    request.ContentStream.Seek(0, SeekOrigin.Begin);
                }

                // Async Dispatch
                client.DispatchAsyncEx(request, (clientResponse, error, state) => { OnTransferResponse(clientResponse, error, state); client.Dispose(); }, briefcase);
            }
            catch (HttpException exc)
            {
                // Reached when writing the body or starting the dispatch throws. The client is
                // disposed here because this path ends the request.
                client.Dispose();
                response.Success = false;
                response.Code = int.MinValue;

                // An HttpException can carry the server's response; its status code then replaces
                // the int.MinValue placeholder.
                if (exc.Response != null)
                    response.Code = exc.Response.Code;

                response.Data = string.Empty;
                response.ErrorMessage = "HttpException: [ " + exc.Message + " ]";
                response.UserState = briefcase.UserState;

                // In this path the handler runs synchronously, before PerformRequestAsync returns.
                if (OnHttpResponse != null)
                    OnHttpResponse(response);
            }
            catch (Exception exc)
            {
                // Any other exception has no status code, so Code stays int.MinValue.
                client.Dispose();
                response.Success = false;
                response.Code = int.MinValue;
                response.Data = string.Empty;
                response.ErrorMessage = "Exception: [ " + exc.Message + " ]";
                response.UserState = briefcase.UserState;

                if (OnHttpResponse != null)
                    OnHttpResponse(response);
            }
        }

        /// <summary>
        /// Completion callback for DispatchAsyncEx: maps the transfer result into an HttpResponse
        /// and passes it to the briefcase's handler at most once. If UserState is not an
        /// HttpRequestBriefcase, the response is built but no handler is called.
        /// </summary>
        static void OnTransferResponse(HttpClientResponse response, HTTP_CALLBACK_ERROR error, Object UserState)
        {
            HttpResponse httpResponse = new HttpResponse();
            // Set just before each handler call, even when the handler is null. An exception
            // thrown by the handler itself then does not make the catch block call it a second
            // time.
            bool callbackInvoked = false;

            try
            {
                // Any error other than COMPLETED skips reading the body and is reported by the
                // else branch below.
                if (error == HTTP_CALLBACK_ERROR.COMPLETED) // No Errors Reported
                {
                    // Only 200 counts as success; other codes in the 2xx range, such as 204, go to
                    // the failure branch with their body as ErrorMessage.
                    if (response.Code == 200) // 200 OK Response
                    {
                        using (StreamReader streamReader = new StreamReader(response.ContentStream))
                        {
                            httpResponse.Success = true;
                            httpResponse.Code = response.Code;
                            httpResponse.Data = streamReader.ReadToEnd();
                            httpResponse.ErrorMessage = string.Empty;

                            if (UserState is HttpRequestBriefcase)
                            {
                                HttpRequestBriefcase briefcase = (HttpRequestBriefcase)UserState;

                                httpResponse.UserState = briefcase.UserState;

                                callbackInvoked = true;
                                if (briefcase.Callback != null)
                                    briefcase.Callback(httpResponse);
                            }
                        }
                    }
                    else if (response.Code == 100) // 100 Continue Response
                    {
                        // For a 100 status, the body is read whole and checked for a final status
                        // line at its start.
                        using (StreamReader streamReader = new StreamReader(response.ContentStream))
                        {
                            string strResponse = streamReader.ReadToEnd();
                            // Example: a body beginning "HTTP/1.1 200 OK" gives responseCode 200;
                            // text without such a line at its start fails the match.
                            Match match = Regex.Match(strResponse, @"^HTTP\/1.1 (?<responseCode>[0-9]{3}) (?<responseDescription>.+)");

                            if (match.Success)
                            {
                                // The pattern allows exactly three digits, so the value always
                                // fits in a short.
                                short responseCode = short.Parse(match.Groups["responseCode"].Value);

                                if (responseCode == 200) // 200 OK Response
                                {
                                    // Keeps only the text after the first blank line (CRLF CRLF).
                                    // This drops the status line and headers, so Data holds just
                                    // the body.
                                    strResponse = strResponse.Substring(strResponse.IndexOf("\r\n\r\n") + "\r\n\r\n".Length);

                                    httpResponse.Success = true;
                                    httpResponse.Code = responseCode;
                                    httpResponse.Data = strResponse;
                                    httpResponse.ErrorMessage = string.Empty;
                                }
                                else // Not a 200 OK Response
                                {
                                    // A final status other than 200 keeps the text after the
                                    // headers as ErrorMessage and leaves Data empty.
                                    strResponse = strResponse.Substring(strResponse.IndexOf("\r\n\r\n") + "\r\n\r\n".Length);

                                    httpResponse.Success = false;
                                    httpResponse.Code = responseCode;
                                    httpResponse.Data = string.Empty;
                                    httpResponse.ErrorMessage = strResponse;
                                }
                            }
                            else // No status line after the 100 Continue Response
                            {
                                // Without a matching status line, the whole text becomes
                                // ErrorMessage and Code stays 100.
                                httpResponse.Success = false;
                                httpResponse.Code = response.Code;
                                httpResponse.Data = string.Empty;
                                httpResponse.ErrorMessage = strResponse;
                            }

                            if (UserState is HttpRequestBriefcase)
                            {
                                HttpRequestBriefcase briefcase = (HttpRequestBriefcase)UserState;

                                httpResponse.UserState = briefcase.UserState;

                                callbackInvoked = true;
                                if (briefcase.Callback != null)
                                    briefcase.Callback(httpResponse);
                            }
                        }
                    }
                    else // Not a 200 OK or 100 Continue Response
                    {
                        // Any other status, for example 404, is a failure with the server's body
                        // text as ErrorMessage.
                        using (StreamReader streamReader = new StreamReader(response.ContentStream))
                        {
                            httpResponse.Success = false;
                            httpResponse.Code = response.Code;
                            httpResponse.Data = string.Empty;
                            httpResponse.ErrorMessage = streamReader.ReadToEnd();

                            if (UserState is HttpRequestBriefcase)
                            {
                                HttpRequestBriefcase briefcase = (HttpRequestBriefcase)UserState;

                                httpResponse.UserState = briefcase.UserState;

                                callbackInvoked = true;
                                if (briefcase.Callback != null)
                                    briefcase.Callback(httpResponse);
                            }
                        }
                    }
                }
                else
                {
                    httpResponse.Success = false;
                    // After a failed transfer the response object may be null, so Code falls back
                    // to int.MinValue.
                    httpResponse.Code = response != null ? response.Code : int.MinValue;
                    httpResponse.Data = string.Empty;
                    // ErrorMessage wraps the name of the callback error value.
                    httpResponse.ErrorMessage = string.Format("HTTP_CALLBACK_ERROR[ {0} ]", error.ToString());

                    if (UserState is HttpRequestBriefcase)
                    {
                        HttpRequestBriefcase briefcase = (HttpRequestBriefcase)UserState;

                        httpResponse.UserState = briefcase.UserState;

                        callbackInvoked = true;
                        if (briefcase.Callback != null)
                            briefcase.Callback(httpResponse);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors in this callback, including ones thrown by the handler, are logged and
                // not rethrown.
                ErrorLog.Exception("OnTransferResponse.Exception", exc);

                if (UserState is HttpRequestBriefcase)
                {
                    HttpRequestBriefcase briefcase = (HttpRequestBriefcase)UserState;

                    // Code is not reset here. It keeps any value set before the exception, or
                    // int.MinValue if none was set.
                    httpResponse.Success = false;
                    httpResponse.Data = string.Empty;
                    httpResponse.ErrorMessage = string.Format("HTTP_CALLBACK_ERROR[ {0} ]", exc.Message);
                    httpResponse.UserState = briefcase.UserState;

                    // The handler is called only if no earlier branch reached its call, so one
                    // request never yields two responses.
                    if (briefcase.Callback != null && !callbackInvoked)
                        briefcase.Callback(httpResponse);
                }
            }
        }

        #endregion

        #region Perform Request

        /// <summary>
        /// Performs an HTTP request.
        /// </summary>
        /// <param name="request">The HTTP request.</param>
        public static HttpResponse PerformRequest(HttpRequest request)
        {
            // Synchronous variant: it blocks on Dispatch and returns a response object instead of
            // throwing.
            HttpResponse response = new HttpResponse();

            // Disposed when the call ends; nothing here outlives the method.
            using (HttpClient client = new HttpClient())
            {
                client.Timeout = 10;
                client.TimeoutEnabled = true;
                client.KeepAlive = false;

                try
                {
                    // The request's ContentStream is disposed when this block ends, after the
                    // reply has been read and the response object filled.
                    using (request.ContentStream = new MemoryStream())
                    {
                        using (StreamWriter wterContent = new StreamWriter(request.ContentStream))
                        {
                            if (request.Content.Length > 0)
                            {
                                wterContent.Write(request.Content);
                                wterContent.Flush();
                                request.ContentStream.Seek(0, SeekOrigin.Begin);
                            }

                            // Dispatch blocks until the reply arrives; transport failures are
                            // handled by the catch blocks below.
                            HttpClientResponse responseResult = client.Dispatch(request);

                            // There is no 100 Continue parsing here. Every code other than 200,
                            // including 100, is a failure with the body as ErrorMessage.
                            if (responseResult.Code == 200)
                            {
                                using (StreamReader streamReader = new StreamReader(responseResult.ContentStream))
                                {
                                    response.Success = true;
                                    response.Code = responseResult.Code;
                                    response.Data = streamReader.ReadToEnd();
                                    response.ErrorMessage = string.Empty;

                                    return response;
                                }
                            }

                            using (StreamReader streamReader = new StreamReader(responseResult.ContentStream))
                            {
                                response.Success = false;
                                response.Code = responseResult.Code;
                                response.Data = string.Empty;
                                response.ErrorMessage = streamReader.ReadToEnd();

                                return response;
                            }
                        }
                    }
                }
                catch (HttpException exc)
                {
                    // Same mapping as the async catch: Code is the status from exc.Response when
                    // there is one, otherwise int.MinValue.
                    response.Success = false;
                    response.Code = int.MinValue;

                    if (exc.Response != null)
                        response.Code = exc.Response.Code;

                    response.Data = string.Empty;
                    response.ErrorMessage = "HttpException: [ " + exc.Message + " ]";

                    return response;
                }
                catch (Exception exc)
                {
                    // Any other failure returns with Code int.MinValue and the exception's
                    // message.
                    response.Success = false;
                    response.Code = int.MinValue;
                    response.Data = string.Empty;
                    response.ErrorMessage = "Exception: [ " + exc.Message + " ]";

                    return response;
                }
            }
        }

        #endregion

        #endregion
    }
}
