/*
 * Holds the processors and components registered for one assembly, keyed by id. It answers which
 * processor owns a component and which components a processor owns by matching the component's
 * CommandProcessorId against the processor's Id. Each Register call restarts a five-second
 * one-shot timer, so a burst of registrations ends in a single RegistrationFinished call to each
 * processor after the last one. It also hands out component ids from a counter. It has no lock of
 * its own; Registrar calls it while holding its critical section.
 */
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;
using ZENLETIX.SimplSharp.Library.Components.Common;

namespace ZENLETIX.SimplSharp.Library.Components.Registration
{
    internal class Registrants
    {
        /// <summary>
        /// Counter behind GetNextComponentId; because it starts at 0, the first id handed out is 1.
        /// </summary>
        private int componentId = 0;
        private CTimer debounceTimer = null;
        private Dictionary<ushort, IComponent> Components = null;
        private Dictionary<ushort, IProcessor> Processors = null;
        
        public Registrants()
        {
            Components = new Dictionary<ushort, IComponent>();
            Processors = new Dictionary<ushort, IProcessor>();
        }

        public void Register(IProcessor processor)
        {
            // A second processor with an id already present is ignored and the first one stays,
            // but the debounce timer is still restarted.
            if (processor != null && !Processors.ContainsKey(processor.Id)) Processors.Add(processor.Id, processor);

            ResetDebounceTimer();
        }

        public void Register(IComponent component)
        {
            // Same rule as for processors: the first component with an id keeps it, and the timer
            // restarts regardless.
            if (component != null && !Components.ContainsKey(component.Id)) Components.Add(component.Id, component);

            ResetDebounceTimer();
        }

        public void UnRegister(IProcessor processor)
        {
            // UnRegister does not touch the debounce timer, so a pending RegistrationFinished
            // still fires for the processors that remain.
            if (processor != null && Processors.ContainsKey(processor.Id)) Processors.Remove(processor.Id);
        }

        public void UnRegister(IComponent component)
        {
            if (component != null && Components.ContainsKey(component.Id)) Components.Remove(component.Id);
        }

        public IProcessor GetMyProcessor(IComponent component)
        {
            // Returns null when no processor with the component's CommandProcessorId is
            // registered.
            if (component != null && Processors.ContainsKey(component.CommandProcessorId)) return Processors[component.CommandProcessorId];

            return null;
        }

        public List<IComponent> GetMyComponents(IProcessor processor)
        {
            // Never returns null: the list is empty for a null processor or a processor that owns
            // no components.
            List<IComponent> c = new List<IComponent>();

            if (processor != null) 
                c = Components.Values.Where(component => component.CommandProcessorId == processor.Id).ToList();

            return c;
        }

        public ushort GetNextComponentId()
        {
            // Incremented atomically and then cast to ushort, so 65536 becomes 0 and 65537 becomes
            // 1.
            return (ushort)Interlocked.Increment(ref componentId);
        }

        private void StartDebounceTimer()
        {
            if (debounceTimer == null)
            {
                // One-shot timer: 5000 ms with no repeat period, so the callback runs once.
                debounceTimer = new CTimer(OnDebounceTimerElasped, 5000);
            }
        }

        private void StopDebounceTimer()
        {
            if (debounceTimer != null)
            {
                debounceTimer.Stop();
                debounceTimer.Dispose();
                debounceTimer = null;
            }
        }

        private void ResetDebounceTimer()
        {
            // Disposing the old timer before creating a new one pushes the notification back a
            // full five seconds from the latest registration.
            StopDebounceTimer();

            StartDebounceTimer();
        }

        private void OnDebounceTimerElasped(object sender)
        {
            // Runs on the timer's thread and notifies whichever processors are registered at that
            // moment.
            if (Processors != null)
                foreach (var pair in Processors)
                    pair.Value.RegistrationFinished();
        }
    }
}
