// Plays the SIMPL program: creates the CommLib's classes as its SIMPL+ modules would, wires their signals
// to the console, and turns lines on standard input into the signals a program would send.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZENLETIX.SimplSharp.Library.Web.Http;
using GarveLio.ISAAC.CommLib;
using GarveLio.ISAAC.CommLib.Components;
using GarveLio.ISAAC.CommLib.Components.Interfaces;
using GarveLio.ISAAC.CommLib.IsaacSupport;
using GarveLio.ISAAC.CommLib.Models;
using GarveLio.ISAAC.CommLib.ProtocolSupport;

namespace Example
{
    public static class Program
    {
        const ushort ProcessorId = 1;

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example ADDRESS:PORT MODULEID [analog:REF] [digital:REF] [serial:REF] [event:REF] [log:KEY:SEVERITY:TAGS] ...");
                return;
            }

            CommandProcessor processor = new CommandProcessor();
            processor.OnDebugMessage += (s, e) => Console.Write("debug: {0}", e.Payload);
            processor.OnCommunicationChange += (s, e) => Console.WriteLine("processor communicating {0}", e.Payload);
            processor.OnInitializationChange += (s, e) => Console.WriteLine("processor initialized {0}", e.Payload);
            processor.OnReadyState += (s, e) => { Console.WriteLine("ready"); processor.Connect(); };
            processor.Configure(ProcessorId, args[0], args[1], string.Empty);

            Dictionary<string, object> components = new Dictionary<string, object>();
            for (int i = 2; i < args.Length; i++)
            {
                string[] spec = args[i].Split(new[] { ':' }, 4);
                string name = spec[1];
                switch (spec[0])
                {
                    case "analog":
                    case "digital":
                        AnalogVariableComponent analog = spec[0] == "analog" ? new AnalogVariableComponent() : new DigitalVariableComponent();
                        analog.OnValueChange += (s, e) => Console.WriteLine("variable {0} = {1}", name, analog.CurrentValue);
                        analog.OnInitializationChange += (s, e) => Console.WriteLine("variable {0} initialized {1}", name, e.Payload);
                        analog.Configure(ProcessorId, name, name, spec[0] + " variable " + name);
                        components[name] = analog;
                        break;
                    case "serial":
                        SerialVariableComponent serial = new SerialVariableComponent();
                        serial.OnValueChange += (s, e) => Console.WriteLine("variable {0} = {1}", name, serial.CurrentValue);
                        serial.OnInitializationChange += (s, e) => Console.WriteLine("variable {0} initialized {1}", name, e.Payload);
                        serial.Configure(ProcessorId, name, name, "serial variable " + name);
                        components[name] = serial;
                        break;
                    case "event":
                        EventComponent evt = new EventComponent();
                        evt.OnEventTrigger += (s, e) => Console.WriteLine("event {0} triggered", name);
                        evt.OnInitializationChange += (s, e) => Console.WriteLine("event {0} initialized {1}", name, e.Payload);
                        evt.Configure(ProcessorId, name, name, "event " + name);
                        components[name] = evt;
                        break;
                    case "log":
                        LogComponent log = new LogComponent();
                        log.OnLogSuccess += (s, e) => Console.WriteLine("log {0} submitted", name);
                        log.OnLogFailure += (s, e) => Console.WriteLine("log {0} failed", name);
                        log.OnInitializationChange += (s, e) => Console.WriteLine("log {0} initialized {1}", name, e.Payload);
                        log.Configure(ProcessorId, name, spec.Length > 2 ? ushort.Parse(spec[2]) : (ushort)0, spec.Length > 3 ? spec[3] : null);
                        components[name] = log;
                        break;
                }
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 3);
                object target;
                components.TryGetValue(words.Length > 1 ? words[1] : string.Empty, out target);

                if (words[0] == "set" && words.Length == 3 && target is AnalogVariableComponent)
                    ((AnalogVariableComponent)target).UpdateValue(ushort.Parse(words[2]));
                else if (words[0] == "set" && words.Length == 3 && target is SerialVariableComponent)
                    ((SerialVariableComponent)target).UpdateValue(words[2]);
                else if (words[0] == "trigger" && target is EventComponent)
                    ((EventComponent)target).TriggerEvent();
                else if (words[0] == "log" && words.Length == 3 && target is LogComponent)
                    ((LogComponent)target).SubmitLog(words[2]);
                else if (words[0] == "pin" && words.Length == 3)
                    new PinCheck(words[1], words[2].Split(' ')[0], (PinAccessTypes)int.Parse(words[2].Split(' ')[1])).Send(processor);
                else if (words[0] == "disconnect")
                    processor.Disconnect();
                else if (words[0] == "connect")
                    processor.Connect();
                else if (words[0] == "quit")
                    break;
                else
                    Console.WriteLine("commands: set NAME VALUE | trigger NAME | log KEY TEXT | pin USERID PIN LEVEL | disconnect | connect | quit");
            }

            processor.Disconnect();
            ((IDisposable)processor).Dispose();
        }
    }

    /// <summary>
    /// The part a panel program plays: asks ISAAC whether a user's pin opens a level, and prints the answer.
    /// </summary>
    public class PinCheck : IPinAuthenticationComponent
    {
        public PinCheck(string UserId, string UserPin, PinAccessTypes PinLevel)
        {
            this.UserId = UserId;
            this.UserPin = UserPin;
            this.PinLevel = PinLevel;
        }

        public string UserId { get; private set; }
        public string UserPin { get; private set; }
        public Boolean IsBusy { get; private set; }
        public PinAccessTypes PinLevel { get; private set; }

        public void Send(CommandProcessor processor)
        {
            HttpRequest request = new HttpRequest();
            request.Url.Parse("http://" + processor.IPAddress + "/api/v1/users/" + Uri.EscapeDataString(UserId) + "/authenticate");
            request.RequestType = Crestron.SimplSharp.Net.Http.RequestType.Post;
            request.Header.ContentType = "application/json";
            request.Content = JsonConvert.SerializeObject(new { pin = UserPin, level = (int)PinLevel });
            request.UserState = new Briefcase { RequestType = ProtocolUtil.RequestType.PinAuthentication };

            IsBusy = true;
            ((IIsaacProcessor)processor).Enqueue(this, request, IsaacQueuePriority.Cmd);
        }

        public void ProcessAuthenticationResponse(int ResponseCode)
        {
            IsBusy = false;
            Console.WriteLine("pin {0} {1} ({2})", UserId, ResponseCode == 200 ? "accepted" : "refused", ResponseCode);
        }
    }
}
