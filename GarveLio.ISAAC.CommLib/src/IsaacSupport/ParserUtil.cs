/*
 * Turns an HTTP response body into a typed object, choosing the type from the request type
 * recorded in the Briefcase that travels as the response's user state. Callers get an untyped
 * object back, together with that briefcase through the out parameter, and must cast the result to
 * match the request type. Null is returned when the response has no data, carries no briefcase,
 * has a request type with no case here, or fails to deserialize, in which case the error is
 * logged.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Newtonsoft.Json;
using ZENLETIX.SimplSharp.Library.Web.Common;
using GarveLio.ISAAC.CommLib.Models;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using GarveLio.ISAAC.CommLib.IsaacSupport;

namespace GarveLio.ISAAC.CommLib.IsaacSupport
{
    public static class ParserUtil
    {
        public static Object ParseHttpResponse(HttpResponse response, out Briefcase briefcase)
        {
            // Set first so the out value is defined on every return path.
            briefcase = null;

            // A response without data is not parsed at all, even for PIN authentication, which
            // would only need the status code.
            if (response.Data != null)
            {
                try
                {
                    if (response.UserState is Briefcase)
                    {
                        var uState = (Briefcase)response.UserState;

                        // Assigned before parsing, so callers still receive the briefcase when
                        // deserialization throws or the request type has no case.
                        briefcase = uState;

                        switch (uState.RequestType)
                        {
                            case ProtocolUtil.RequestType.GetSchedule:
                                // Schedule responses arrive as a list of wrappers, each holding
                                // its own list of schedule bodies.
                                return JsonConvert.DeserializeObject<List<IsaacResponseValues<List<ScheduleResponseBody>>>>(response.Data);

                            case ProtocolUtil.RequestType.GetVariables:
                                return JsonConvert.DeserializeObject<List<VariableInfo>>(response.Data);

                            case ProtocolUtil.RequestType.GetVariable:
                                return JsonConvert.DeserializeObject<VariableInfo>(response.Data);

                            case ProtocolUtil.RequestType.GetEvents:
                                return JsonConvert.DeserializeObject<List<EventInfo>>(response.Data);

                            case ProtocolUtil.RequestType.CreateVariable:
                                return JsonConvert.DeserializeObject<IsaacResponseResult<VariableInfo>>(response.Data);

                            case ProtocolUtil.RequestType.CreateEvent:
                                return JsonConvert.DeserializeObject<IsaacResponseResult<EventInfo>>(response.Data);

                            case ProtocolUtil.RequestType.LogEntry:
                                return JsonConvert.DeserializeObject<LogResponseBody>(response.Data);

                            // Only the status code is used here, and it is returned boxed in place
                            // of any parsed body.
                            case ProtocolUtil.RequestType.PinAuthentication:
                                return response.Code;
                        }
                    }
                    
                }
                catch (Exception e)
                {
                    ErrorLog.Exception("ParserUtil.ParseHttpResponse.Exception", e);
                }
            }
            return null;
        }
    }
}
