/*
 * Starts an IsaacServer on a free loopback port and joins an example Host to it under the
 * subsystem lobby. Every line the host prints is recorded, so tests can poll for expected output
 * or query the server over HTTP. Dispose stops the host before the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Example;
using IsaacStandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The ISAAC stand-in on a loopback port and the example's host joined to it, with what the host printed.</summary>
    sealed class IsaacSite : IDisposable
    {
        /// <summary>
        /// Static and incremented for each site, so every site's Host gets a new processor id (100,
        /// 101 and so on) within one test run.
        /// </summary>
        static ushort nextProcessorId = 100;
        public readonly int Port = LoopbackServer.FreePort();
        public readonly IsaacServer Server;
        public Host Host;
        readonly List<string> printed = new List<string>();
        readonly HttpClient http = new HttpClient();

        public IsaacSite(params string[] specs)
        {
            Server = new IsaacServer(Port, new[] { "ann:1234:2" });
            Server.Start();
            Host = new Host(nextProcessorId++, "127.0.0.1:" + Port, "lobby", specs, line => { lock (printed) printed.Add(line); });
            Host.Processor.UpdateTime = 1;
            Host.Processor.PollTime = 1;
        }

        public int Count(string line)
        {
            // The lock is needed because the host's print callback adds lines from its own threads
            // while tests read them.
            lock (printed) return printed.Count(p => p == line);
        }

        public void WaitFor(string line, int times = 1)
        {
            // Polls every 100 ms for up to 20 s until the line has been printed at least the given
            // number of times, then fails naming the line.
            for (int waited = 0; Count(line) < times && waited < 20000; waited += 100) Thread.Sleep(100);
            Assert.True(Count(line) >= times, "never printed: " + line);
        }

        public JToken Call(HttpMethod method, string path, object body = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, "http://127.0.0.1:" + Port + path);
            if (body != null) request.Content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            string answer = http.Send(request).Content.ReadAsStringAsync().Result;
            // An empty response body gives null instead of a parse error.
            return answer.Length > 0 ? JToken.Parse(answer) : null;
        }

        public void Dispose()
        {
            Host.Dispose();
            Server.Stop();
        }
    }
}
