/*
 * Runs the example host against IsaacServer through IsaacSite and checks the whole round trip by
 * waiting for printed lines and reading the server's REST routes. The tests cover connecting and
 * disconnecting, creating or taking up variables and events for the lobby subsystem, and moving
 * values in both directions. They also cover scheduled events, log submission, pin checks and
 * recovery after the server stops. Each test builds its own site from component specs such as
 * analog:Volume, and the using block disposes it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class IsaacTests
    {
        [Fact]
        public void Connect_IsAnsweredAndDisconnectDropsInitialization()
        {
            using (IsaacSite site = new IsaacSite("analog:Volume", "event:Scene"))
            {
                site.WaitFor("processor communicating 1");
                site.WaitFor("processor initialized 1");

                // A disconnect is expected to reset every status: the processor, the variable
                // (whose id drops to 0) and the event.
                site.Host.Handle("disconnect");
                site.WaitFor("processor communicating 0");
                site.WaitFor("processor initialized 0");
                site.WaitFor("variable Volume initialized 0 id 0");
                site.WaitFor("event Scene initialized 0");
            }
        }

        [Fact]
        public void Initialization_CreatesMissingItemsTakesUpExistingOnesAndKeepsEachId()
        {
            using (IsaacSite site = new IsaacSite("analog:Old", "analog:First", "serial:Second", "event:Scene", "event:Party"))
            {
                // These two items exist on the server before the host initializes, so the host
                // must take them up instead of creating them again; First, Second and Scene must
                // be created.
                site.Call(HttpMethod.Post, "/api/v1/variables", new { externalRef = "Old", type = "1", subsystemExternalId = "lobby", lastValue = "9" });
                site.Call(HttpMethod.Post, "/api/v1/events", new { externalRef = "Party", command = "Party", subsystemExternalId = "lobby" });

                site.WaitFor("processor initialized 1");
                JArray variables = (JArray)site.Call(HttpMethod.Get, "/api/v1/variables?subsystemExternalId=lobby");
                Assert.Equal(new[] { "First", "Old", "Second" }, variables.Select(v => (string)v["externalRef"]).OrderBy(r => r));
                // Each variable must be announced exactly once with the same _id the server holds.
                foreach (JToken v in variables)
                    Assert.Equal(1, site.Count("variable " + v["externalRef"] + " initialized 1 id " + v["_id"]));
                // Old was seeded with lastValue 9, so taking it up must also load that value into
                // the host.
                site.WaitFor("variable Old = 9");

                JArray events = (JArray)site.Call(HttpMethod.Get, "/api/v1/events?subsystemExternalId=lobby");
                Assert.Equal(new[] { "Party", "Scene" }, events.Select(e => (string)e["externalRef"]).OrderBy(r => r));
                site.WaitFor("event Scene initialized 1");
                site.WaitFor("event Party initialized 1");
            }
        }

        [Fact]
        public void Values_ReachTheServerAndComeBackFromIt()
        {
            using (IsaacSite site = new IsaacSite("analog:Volume", "digital:Power", "serial:Title"))
            {
                site.WaitFor("processor initialized 1");
                site.Host.Handle("set Volume 42");
                site.Host.Handle("set Power 1");
                site.Host.Handle("set Title hello world");
                site.WaitFor("variable Volume = 42");
                site.WaitFor("variable Power = 1");
                site.WaitFor("variable Title = hello world");

                JArray variables = (JArray)site.Call(HttpMethod.Get, "/api/v1/variables?subsystemExternalId=lobby");
                // The server stores the digital value as true rather than 1, while the analog and
                // serial values arrive as sent.
                Assert.Equal(new[] { "Power=true", "Title=hello world", "Volume=42" }, variables.Select(v => v["externalRef"] + "=" + v["lastValue"]).OrderBy(r => r));

                // Setting a value on the server by the variable's _id must flow back to the host
                // and appear as a printed line.
                site.Call(HttpMethod.Post, "/api/v1/variables/" + variables.First(v => (string)v["externalRef"] == "Volume")["_id"] + "/value", new { value = "7" });
                site.WaitFor("variable Volume = 7");
            }
        }

        [Fact]
        public void Schedule_FiresTheEventOfThatIdOnce()
        {
            using (IsaacSite site = new IsaacSite("event:Scene", "event:Party"))
            {
                site.WaitFor("processor initialized 1");
                JArray events = (JArray)site.Call(HttpMethod.Get, "/api/v1/events?subsystemExternalId=lobby");
                string party = (string)events.First(e => (string)e["externalRef"] == "Party")["_id"];

                // Scheduled two seconds ahead by Party's _id; the 3 s sleep after the first
                // trigger checks that it fires only once and that Scene never fires.
                site.Call(HttpMethod.Post, "/api/v1/schedule", new { itemId = party, startTime = DateTimeOffset.Now.AddSeconds(2).ToString("o") });
                site.WaitFor("event Party triggered");
                Thread.Sleep(3000);
                Assert.Equal(1, site.Count("event Party triggered"));
                Assert.Equal(0, site.Count("event Scene triggered"));
            }
        }

        [Fact]
        public void SubmitLog_ReachesTheServerAndReportsSuccess()
        {
            // The spec gives the log name, severity 2 and the tags fire and door, and the
            // assertions read all of these back from the stored entry.
            using (IsaacSite site = new IsaacSite("log:Alarm:2:fire,door"))
            {
                site.WaitFor("processor initialized 1");
                site.Host.Handle("log Alarm door open");
                site.WaitFor("log Alarm submitted");

                JObject log = site.Server.Logs.Single();
                Assert.Equal("door open", (string)log["value"]);
                Assert.Equal(2, (int)log["severity"]);
                Assert.Equal(new[] { "fire", "door" }, log["tags"].Select(t => (string)t));
                Assert.Equal("lobby", (string)log["subsystemExternalId"]);
            }
        }

        [Fact]
        public void PinCheck_AnswerReachesTheComponentThatAsked()
        {
            using (IsaacSite site = new IsaacSite())
            {
                site.WaitFor("processor initialized 1");
                // Only the combination matching the entry that IsaacSite passes to the server is
                // accepted; a different last part or a different pin is refused with 401, so two
                // refusals are awaited.
                site.Host.Handle("pin ann 1234 2");
                site.WaitFor("pin ann accepted (200)");
                site.Host.Handle("pin ann 1234 3");
                site.Host.Handle("pin ann 9999 1");
                site.WaitFor("pin ann refused (401)", 2);
            }
        }

        [Fact]
        public void ServerStopped_CommunicationDropsAndComesBackInitialized()
        {
            using (IsaacSite site = new IsaacSite("analog:Volume"))
            {
                site.WaitFor("processor initialized 1");
                // The host must notice the stop and drop the variable's id to 0.
                site.Server.Stop();
                site.WaitFor("processor communicating 0");
                site.WaitFor("variable Volume initialized 0 id 0");

                site.Server.Start();
                // A count of 2 means each line was printed at the first start and again after the
                // restart, so the variable comes back with id 1 both times.
                site.WaitFor("processor communicating 1", 2);
                site.WaitFor("processor initialized 1", 2);
                site.WaitFor("variable Volume initialized 1 id 1", 2);
            }
        }
    }
}
