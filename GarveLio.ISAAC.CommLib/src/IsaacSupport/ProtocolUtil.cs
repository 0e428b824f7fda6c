using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZENLETIX.SimplSharp.Library.Web.Http;
using GarveLio.ISAAC.CommLib.Models;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.ProtocolSupport;

namespace GarveLio.ISAAC.CommLib.IsaacSupport
{
    /// <summary>
    /// Builds the requests sent to the ISAAC server; each carries a Briefcase naming its RequestType.
    /// </summary>
    public static class ProtocolUtil
    {
        /// <summary>
        /// These values travel in the Briefcase of each request. PinAuthentication has no builder
        /// in this class; the example's PinCheck builds that request by hand with the same tag.
        /// </summary>
        public enum RequestType
        {
            Heartbeat,
            GetVariables,
            GetVariable,
            CreateVariable,
            UpdateVariable,
            GetEvents,
            CreateEvent,
            GetSchedule,
            LogEntry,
            PinAuthentication
        }

        /// <summary>
        /// ModuleId is escaped because it goes into the URL path, so "room 1" is sent as
        /// "room%201".
        /// </summary>
        public static HttpRequest BuildHeartbeat(string IPAddress, string ModuleId)
        {
            return BuildRequest(IPAddress, "/api/v1/subsystems/" + Uri.EscapeDataString(ModuleId) + "/heartbeat", Crestron.SimplSharp.Net.Http.RequestType.Put, null, RequestType.Heartbeat);
        }

        public static HttpRequest GetVariables(string IPAddress, string ModuleId)
        {
            return BuildRequest(IPAddress, "/api/v1/variables?subsystemExternalId=" + Uri.EscapeDataString(ModuleId), Crestron.SimplSharp.Net.Http.RequestType.Get, null, RequestType.GetVariables);
        }

        public static HttpRequest GetVariable(string IPAddress, int VariableId)
        {
            // The id is an int, so it is appended without escaping, giving for example
            // "/api/v1/variables/7".
            return BuildRequest(IPAddress, "/api/v1/variables/" + VariableId, Crestron.SimplSharp.Net.Http.RequestType.Get, null, RequestType.GetVariable);
        }

        public static HttpRequest CreateVariable(string IPAddress, string ModuleId, string ExternalRef, string DisplayName, string Description, VariableTypes Type)
        {
            VariableCreateBody body = new VariableCreateBody();
            // The enum is sent as its number in a string, so a member whose value is 2 is sent as
            // "2".
            body.Type = ((int)Type).ToString();
            body.DisplayName = DisplayName;
            body.ExternalRef = ExternalRef;
            body.Description = Description;
            body.SubsystemExternalId = ModuleId;

            return BuildRequest(IPAddress, "/api/v1/variables", Crestron.SimplSharp.Net.Http.RequestType.Post, body, RequestType.CreateVariable);
        }

        public static HttpRequest UpdateVariable(string IPAddress, int VariableId, string Value)
        {
            // The anonymous object serializes to {"value":...} with Value as a JSON string, so
            // "42" is sent as {"value":"42"}, not as a number.
            return BuildRequest(IPAddress, "/api/v1/variables/" + VariableId + "/value", Crestron.SimplSharp.Net.Http.RequestType.Post, new { value = Value }, RequestType.UpdateVariable);
        }

        public static HttpRequest GetEvents(string IPAddress, string ModuleId)
        {
            return BuildRequest(IPAddress, "/api/v1/events?subsystemExternalId=" + Uri.EscapeDataString(ModuleId), Crestron.SimplSharp.Net.Http.RequestType.Get, null, RequestType.GetEvents);
        }

        public static HttpRequest CreateEvent(string IPAddress, string ModuleId, string ExternalRef, string DisplayName, string Description)
        {
            EventCreateBody body = new EventCreateBody();
            // Command and ExternalRef get the same value, so the event's command is its external
            // reference.
            body.Command = ExternalRef;
            body.Description = Description;
            body.DisplayName = DisplayName;
            body.ExternalRef = ExternalRef;
            body.SubsystemExternalId = ModuleId;
            // Every event created through this method starts out active.
            body.Active = true;

            return BuildRequest(IPAddress, "/api/v1/events", Crestron.SimplSharp.Net.Http.RequestType.Post, body, RequestType.CreateEvent);
        }

        public static HttpRequest GetSchedule(string IPAddress, string ModuleId)
        {
            return BuildRequest(IPAddress, "/api/v1/schedule?subsystemExternalId=" + Uri.EscapeDataString(ModuleId), Crestron.SimplSharp.Net.Http.RequestType.Get, null, RequestType.GetSchedule);
        }

        public static HttpRequest BuildLogEntry(string IPAddress, string ModuleId, string Key, string Value, LogTypes Severity, List<string> Tags)
        {
            // Severity is sent as its enum number. The field names here are written in camelCase
            // by hand, since anonymous members serialize under their own names.
            var body = new { key = Key, value = Value, severity = (int)Severity, tags = Tags, subsystemExternalId = ModuleId };

            return BuildRequest(IPAddress, "/api/v1/logs", Crestron.SimplSharp.Net.Http.RequestType.Post, body, RequestType.LogEntry);
        }

        private static HttpRequest BuildRequest(string IPAddress, string Path, Crestron.SimplSharp.Net.Http.RequestType Method, object Body, RequestType Type)
        {
            HttpRequest request = new HttpRequest();
            request.Url.Parse("http://" + IPAddress + Path);
            request.RequestType = Method;
            request.UserState = new Briefcase { RequestType = Type };

            // Requests without a body, the GETs and the heartbeat PUT, get neither a Content-Type
            // header nor content.
            if (Body != null)
            {
                request.Header.ContentType = "application/json";
                request.Content = JsonConvert.SerializeObject(Body);
            }

            return request;
        }
    }
}
