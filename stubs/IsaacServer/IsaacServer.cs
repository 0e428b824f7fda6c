// Stand-in for the ISAAC server, which can't be had here. It answers the requests of ../shared/isaac-api.md
// from what it holds in memory: variables, events, schedule items and logs per subsystem, ids handed out
// as items are created, values stored as sent. Users for pin checks come from its command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IsaacStandIn
{
    public class IsaacServer
    {
        private readonly int port;
        private readonly Dictionary<string, string[]> users = new Dictionary<string, string[]>();
        private readonly List<string> subsystems = new List<string>();
        private readonly List<JObject> variables = new List<JObject>();
        private readonly List<JObject> events = new List<JObject>();
        private readonly List<JObject> schedule = new List<JObject>();
        private HttpListener listener;

        public List<JObject> Logs { get; private set; } = new List<JObject>();

        /// <param name="users">Each "id:pin:level", a user that a pin check accepts up to that level.</param>
        public IsaacServer(int port, IEnumerable<string> users)
        {
            this.port = port;
            foreach (string user in users)
            {
                string[] parts = user.Split(':');
                this.users[parts[0]] = parts;
            }
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            HttpListener current = listener;
            Task.Run(() => Serve(current));
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve(HttpListener current)
        {
            while (current.IsListening)
            {
                HttpListenerContext context;
                try { context = current.GetContext(); }
                catch (Exception) { return; }

                HttpListenerRequest request = context.Request;
                string body = new StreamReader(request.InputStream).ReadToEnd();
                int status = 200;
                JToken answer;
                lock (variables)
                {
                    try { answer = Answer(request.HttpMethod, request.Url.AbsolutePath, request.QueryString["subsystemExternalId"], body, ref status); }
                    catch (JsonException e) { status = 400; answer = e.Message; }
                }
                Console.WriteLine("{0} {1} {2} -> {3} {4}", request.HttpMethod, request.Url.PathAndQuery, body, status, answer == null ? "" : answer.ToString(Formatting.None));

                context.Response.StatusCode = status;
                if (answer != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(answer.Type == JTokenType.String ? (string)answer : answer.ToString(Formatting.None));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
        }

        private JToken Answer(string method, string path, string subsystem, string body, ref int status)
        {
            Match match;
            string route = method + " " + path;

            if ((match = Regex.Match(route, "^PUT /api/v1/subsystems/([^/]+)/heartbeat$")).Success)
            {
                SubsystemId(Uri.UnescapeDataString(match.Groups[1].Value));
                return null;
            }
            if (route == "GET /api/v1/variables")
                return new JArray(variables.Where(v => (string)v["subsystemExternalId"] == subsystem));
            if (route == "POST /api/v1/variables")
                return Create(variables, JObject.Parse(body), variables.Count + 1);
            if ((match = Regex.Match(route, "^(GET|POST) /api/v1/variables/([0-9]+)(/value)?$")).Success)
            {
                JObject variable = variables.FirstOrDefault(v => (string)v["_id"] == match.Groups[2].Value);
                if (variable == null || (method == "POST") != match.Groups[3].Success)
                {
                    status = 404;
                    return null;
                }
                if (method == "GET")
                    return variable;
                variable["lastValue"] = (string)JObject.Parse(body)["value"];
                return null;
            }
            if (route == "GET /api/v1/events")
                return new JArray(events.Where(e => (string)e["subsystemExternalId"] == subsystem));
            if (route == "POST /api/v1/events")
                return Create(events, JObject.Parse(body), "e" + (events.Count + 1));
            if (route == "GET /api/v1/schedule")
            {
                List<string> ids = events.Where(e => (string)e["subsystemExternalId"] == subsystem).Select(e => (string)e["_id"]).ToList();
                return new JArray(new JObject(new JProperty("values", new JArray(schedule.Where(s => ids.Contains((string)s["itemId"]))))));
            }
            if (route == "POST /api/v1/schedule")
            {
                JObject item = JObject.Parse(body);
                schedule.Add(new JObject(new JProperty("itemId", item["itemId"]), new JProperty("startTime", item["startTime"])));
                return schedule.Last();
            }
            if (route == "POST /api/v1/logs")
            {
                JObject log = JObject.Parse(body);
                Logs.Add(log);
                return new JObject(new JProperty("key", log["key"]), new JProperty("value", log["value"]), new JProperty("subsystem_external_id", log["subsystemExternalId"]));
            }
            if ((match = Regex.Match(route, "^POST /api/v1/users/([^/]+)/authenticate$")).Success)
            {
                JObject check = JObject.Parse(body);
                string[] user;
                bool accepted = users.TryGetValue(Uri.UnescapeDataString(match.Groups[1].Value), out user)
                    && user[1] == (string)check["pin"] && int.Parse(user[2]) >= (int)check["level"];
                status = accepted ? 200 : 401;
                return null;
            }

            status = 404;
            return null;
        }

        private JObject Create(List<JObject> items, JObject body, JToken id)
        {
            body.AddFirst(new JProperty("_id", id));
            body["subsystemId"] = SubsystemId((string)body["subsystemExternalId"]);
            items.Add(body);
            return new JObject(new JProperty("result", body));
        }

        private int SubsystemId(string externalId)
        {
            if (!subsystems.Contains(externalId))
                subsystems.Add(externalId);
            return subsystems.IndexOf(externalId) + 1;
        }
    }
}
