// Plays the SIMPL program: creates the CommLib's classes as its SIMPL+ modules would, wires their signals
// to the console, and turns lines on standard input into the signals a program would send.
using System;
using System.Collections.Generic;
using System.Linq;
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
        public static void Main(string[] args)
        {
            // At least the address and the module id are required. Every further argument is a
            // component spec such as "analog:level" or "log:door:2:front,rear".
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example ADDRESS:PORT MODULEID [analog:REF] [digital:REF] [serial:REF] [event:REF] [log:KEY:SEVERITY:TAGS] ...");
                return;
            }

            // The using block ensures that Dispose, and so the processor's disconnect, runs
            // however the input loop ends.
            using (Host host = new Host(1, args[0], args[1], args.Skip(2), Console.WriteLine))
            {
                string line;
                // The loop stops at the end of input, when ReadLine gives null, or when Handle
                // returns false for "quit".
                while ((line = Console.ReadLine()) != null && host.Handle(line))
                {
                }
            }
        }
    }

    /// <summary>
    /// Creates the processor and the components, prints every event they raise, and acts on input lines.
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// The processor exists from field initialization on, so the constructor can attach
        /// handlers before calling Configure.
        /// </summary>
        public readonly CommandProcessor Processor = new CommandProcessor();
        /// <summary>
        /// Components are keyed by their name. A later spec with the same name replaces the earlier
        /// entry, so only the last one can be reached by input commands.
        /// </summary>
        readonly Dictionary<string, object> components = new Dictionary<string, object>();
        readonly Action<string> print;

        public Host(ushort ProcessorId, string Address, string ModuleId, IEnumerable<string> Specs, Action<string> print)
        {
            this.print = print;
            // TrimEnd strips trailing whitespace such as line breaks, so each debug message prints
            // as one line.
            Processor.OnDebugMessage += (s, e) => print("debug: " + e.Payload.TrimEnd());
            Processor.OnCommunicationChange += (s, e) => print("processor communicating " + e.Payload);
            Processor.OnInitializationChange += (s, e) => print("processor initialized " + e.Payload);
            // The connection is opened from the ready handler, not right after Configure, and
            // every further ready event connects again. All handlers are attached before
            // Configure, so events raised while configuring are printed.
            Processor.OnReadyState += (s, e) => { print("ready"); Processor.Connect(); };
            Processor.Configure(ProcessorId, Address, ModuleId, string.Empty);

            foreach (string arg in Specs)
            {
                // The count of 4 keeps any colons after the third in the last part:
                // "log:door:2:a:b" gives ["log","door","2","a:b"]. A spec without a colon has no
                // spec[1], and reading it throws.
                string[] spec = arg.Split(new[] { ':' }, 4);
                // The name serves as the dictionary key and is passed to Configure for both of the
                // first two string arguments.
                string name = spec[1];
                // A spec whose kind matches no case is skipped without a message.
                switch (spec[0])
                {
                    case "analog":
                        Variable(new AnalogVariableComponent(), ProcessorId, spec[0], name);
                        break;
                    case "digital":
                        Variable(new DigitalVariableComponent(), ProcessorId, spec[0], name);
                        break;
                    case "serial":
                        Variable(new SerialVariableComponent(), ProcessorId, spec[0], name);
                        break;
                    case "event":
                        EventComponent evt = new EventComponent();
                        // The name is declared inside the loop, so each lambda captures its own
                        // copy and prints the name of its own component.
                        evt.OnEventTrigger += (s, e) => print("event " + name + " triggered");
                        evt.OnInitializationChange += (s, e) => print("event " + name + " initialized " + e.Payload);
                        evt.Configure(ProcessorId, name, name, "event " + name);
                        components[name] = evt;
                        break;
                    case "log":
                        LogComponent log = new LogComponent();
                        log.OnLogSuccess += (s, e) => print("log " + name + " submitted");
                        log.OnLogFailure += (s, e) => print("log " + name + " failed");
                        log.OnInitializationChange += (s, e) => print("log " + name + " initialized " + e.Payload);
                        // The third part is parsed as the severity number, 0 when it is absent;
                        // ushort.Parse throws on text that is not a number from 0 to 65535. The
                        // fourth part is passed as the tags string, null when absent.
                        log.Configure(ProcessorId, name, spec.Length > 2 ? ushort.Parse(spec[2]) : (ushort)0, spec.Length > 3 ? spec[3] : null);
                        components[name] = log;
                        break;
                }
            }
        }

        /// <summary>
        /// One generic helper serves all three variable kinds, because each is an
        /// AVariableComponent with its own type arguments.
        /// </summary>
        void Variable<T, I>(AVariableComponent<T, I> variable, ushort ProcessorId, string kind, string name)
        {
            // CurrentValue is read when the event fires, so it prints the value the component
            // holds at that moment.
            variable.OnValueChange += (s, e) => print("variable " + name + " = " + variable.CurrentValue);
            variable.OnInitializationChange += (s, e) => print("variable " + name + " initialized " + e.Payload + " id " + variable.VariableId);
            // The description is built from the kind, for example "analog variable level".
            variable.Configure(ProcessorId, name, name, kind + " variable " + name);
            components[name] = variable;
        }

        /// <summary>Acts on one input line; false on quit.</summary>
        public bool Handle(string line)
        {
            // Splitting into at most three parts keeps spaces in the last one: "log door front
            // open" gives ["log","door","front open"].
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            object target;
            // When no component has the name, target stays null, every type check below fails, and
            // the line falls through to the help text.
            components.TryGetValue(words.Length > 1 ? words[1] : string.Empty, out target);
            // For "pin u1 1234 2", words[2] is "1234 2", so pin is ["1234","2"]. The user id is
            // words[1], and the level must parse as an int.
            string[] pin = words.Length == 3 ? words[2].Split(' ') : new string[0];
            ushort value;
            int level;

            // An analog set needs a ushort, so "set level 70000" falls through to the help text.
            // No branch takes a digital variable, so "set" on one also prints help.
            if (words[0] == "set" && words.Length == 3 && target is AnalogVariableComponent && ushort.TryParse(words[2], out value))
                ((AnalogVariableComponent)target).UpdateValue(value);
            else if (words[0] == "set" && words.Length == 3 && target is SerialVariableComponent)
                ((SerialVariableComponent)target).UpdateValue(words[2]);
            else if (words[0] == "trigger" && target is EventComponent)
                ((EventComponent)target).TriggerEvent();
            else if (words[0] == "log" && words.Length == 3 && target is LogComponent)
                ((LogComponent)target).SubmitLog(words[2]);
            else if (words[0] == "pin" && pin.Length == 2 && int.TryParse(pin[1], out level))
                new PinCheck(words[1], pin[0], (PinAccessTypes)level, print).Send(Processor);
            else if (words[0] == "disconnect")
                Processor.Disconnect();
            else if (words[0] == "connect")
                Processor.Connect();
            else if (words[0] == "quit")
                return false;
            else
                print("commands: set NAME VALUE | trigger NAME | log KEY TEXT | pin USERID PIN LEVEL | disconnect | connect | quit");
            // Every line except "quit" keeps the loop running, including lines that only print
            // help.
            return true;
        }

        public void Dispose()
        {
            // The processor is disconnected before it is disposed.
            Processor.Disconnect();
            ((IDisposable)Processor).Dispose();
        }
    }

    /// <summary>
    /// The part a panel program plays: asks ISAAC whether a user's pin opens a level, and prints the answer.
    /// </summary>
    public class PinCheck : IPinAuthenticationComponent
    {
        readonly Action<string> print;

        public PinCheck(string UserId, string UserPin, PinAccessTypes PinLevel, Action<string> print)
        {
            this.print = print;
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
            // The user id is escaped because it is part of the path. The processor's IPAddress is
            // used as the host, port included.
            request.Url.Parse("http://" + processor.IPAddress + "/api/v1/users/" + Uri.EscapeDataString(UserId) + "/authenticate");
            request.RequestType = Crestron.SimplSharp.Net.Http.RequestType.Post;
            request.Header.ContentType = "application/json";
            request.Content = JsonConvert.SerializeObject(new { pin = UserPin, level = (int)PinLevel });
            // This is the same Briefcase tagging that ProtocolUtil.BuildRequest does, built here
            // by hand because ProtocolUtil has no pin builder.
            request.UserState = new Briefcase { RequestType = ProtocolUtil.RequestType.PinAuthentication };

            // IsBusy turns true before the request is queued and stays true until
            // ProcessAuthenticationResponse clears it.
            IsBusy = true;
            ((IIsaacProcessor)processor).Enqueue(this, request, IsaacQueuePriority.Cmd);
        }

        public void ProcessAuthenticationResponse(int ResponseCode)
        {
            IsBusy = false;
            // Only status 200 counts as accepted; any other code, such as 401, prints as refused
            // along with the code.
            print("pin " + UserId + " " + (ResponseCode == 200 ? "accepted" : "refused") + " (" + ResponseCode + ")");
        }
    }
}
