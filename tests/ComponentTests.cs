/*
 * Exercises the registrar's bookkeeping between processors and components, and the four
 * ComponentState kinds, using small local implementations of IProcessor and IComponent. The
 * registration test takes ids from the registrar and registers one processor and three components.
 * Each component's CommandProcessorId decides which processor claims it. The test then waits
 * across the registrar's delay before checking the link in both directions and how unregistering
 * undoes it. The state test feeds each state a value, a repeat and a change through one shared
 * Check helper, and compares what its OnProcessUpdate handler collected.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.Registration;
using ZENLETIX.SimplSharp.Library.Components.States;

namespace Tests
{
    class Processor : IProcessor
    {
        public ushort Id { get; set; }
        /// <summary>
        /// Counts calls to RegistrationFinished, so the test can tell that it fired exactly once,
        /// after the waits and not before.
        /// </summary>
        public int Finished;
        public void RegistrationFinished() { Finished++; }
        public void DebugMessage(DebugTypes Type, string msg) { }
        public void DebugMessage(DebugTypes Type, string format, params object[] args) { }
    }

    /// <summary>
    /// Always reports itself initialized and does nothing else, so only Id and CommandProcessorId
    /// matter to the registrar here.
    /// </summary>
    class Component : IComponent
    {
        public ushort Id { get; set; }
        public ushort CommandProcessorId { get; set; }
        public void UpdateMainProcess(IProcessor processor) { }
        public void GetInitialized() { }
        public bool IsInitialized() { return true; }
        public void Reinitialize() { }
    }

    public class ComponentTests
    {
        [Fact]
        public void Registrar_JoinsProcessorAndComponentsAndFinishesAfterDebounce()
        {
            Processor processor = new Processor { Id = 7 };
            // Ids come from the registrar's counter, and the assertion below expects three calls
            // to give consecutive values, for example 10, 11 and 12 if the first was 10.
            ushort first = Registrar.GetNextComponentId(processor);
            Component mine = new Component { Id = first, CommandProcessorId = 7 };
            Component alsoMine = new Component { Id = Registrar.GetNextComponentId(processor), CommandProcessorId = 7 };
            // CommandProcessorId 8 matches no registered processor, so this component is expected
            // to stay unclaimed.
            Component other = new Component { Id = Registrar.GetNextComponentId(processor), CommandProcessorId = 8 };
            Assert.Equal(first + 2, other.Id);

            Registrar.Register(processor);
            foreach (Component c in new[] { mine, alsoMine, other }) Registrar.Register(c);
            // The two sleeps bracket the registrar's wait after the last Register: nothing may be
            // reported at 4 s, and exactly one RegistrationFinished must have arrived by 6.5 s.
            Thread.Sleep(4000);
            Assert.Equal(0, processor.Finished);
            Thread.Sleep(2500);
            Assert.Equal(1, processor.Finished);

            // Order matters: the list is expected in registration order, with the component for
            // processor 8 left out.
            Assert.Equal(new List<IComponent> { mine, alsoMine }, Registrar.GetMyComponents(processor));
            Assert.Same(processor, Registrar.GetMyProcessor(mine));
            Assert.Null(Registrar.GetMyProcessor(other));

            Registrar.UnRegister(alsoMine);
            Assert.Equal(new List<IComponent> { mine }, Registrar.GetMyComponents(processor));
            // Unregistering the processor is expected to clear the link from its remaining
            // component as well.
            Registrar.UnRegister(processor);
            Assert.Null(Registrar.GetMyProcessor(mine));
        }

        /// <summary>
        /// Sends first twice and then second, so a state that raised on a repeat would collect
        /// three payloads instead of the expected two; it then checks that Reinitialize restores
        /// the given initial value.
        /// </summary>
        static void Check<T>(ComponentState<T> state, string first, string second, T expectedFirst, T expectedSecond, T initial, List<T> raised)
        {
            state.UpdateState(first);
            state.UpdateState(first);
            state.UpdateState(second);
            Assert.Equal(new List<T> { expectedFirst, expectedSecond }, raised);
            Assert.True(state.IsInitialized());
            state.Reinitialize();
            Assert.Equal(initial, state.State);
        }

        [Fact]
        public void ComponentStates_RaiseOnNewOrChangedValueOnlyAndReinitialize()
        {
            List<bool?> booleans = new List<bool?>();
            BooleanComponentState boolean = new BooleanComponentState();
            boolean.OnProcessUpdate += (s, e) => booleans.Add(e.Payload);
            // After Reinitialize the boolean state is back to null and reports not initialized,
            // while the analog state below is restored to 5.
            Check<bool?>(boolean, "1", "0", true, false, null, booleans);
            Assert.False(boolean.IsInitialized());

            List<ushort?> analogs = new List<ushort?>();
            // The test shows 5 as the value that Reinitialize restores, and that the top of the
            // ushort range, 65535, is accepted.
            AnalogComponentState analog = new AnalogComponentState(3, 5);
            analog.OnProcessUpdate += (s, e) => analogs.Add(e.Payload);
            Check<ushort?>(analog, "65535", "3", 65535, 3, 5, analogs);

            List<short?> signeds = new List<short?>();
            SignedAnalogComponentState signed = new SignedAnalogComponentState();
            signed.OnProcessUpdate += (s, e) => signeds.Add(e.Payload);
            Check<short?>(signed, "-4", "0", -4, 0, null, signeds);

            List<string> strings = new List<string>();
            StringComponentState text = new StringComponentState();
            text.OnProcessUpdate += (s, e) => strings.Add(e.Payload);
            // The empty string is sent first and must raise nothing, because the collected list
            // may hold only on and off.
            text.UpdateState("");
            Check(text, "on", "off", "on", "off", null, strings);
            Assert.False(text.IsInitialized());
        }
    }
}
