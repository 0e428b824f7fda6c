/*
 * Processor contracts: an id that components point at, debug logging, and a typed request queue
 * with optional priority. RegistrationFinished is the callback Registrants makes once
 * registrations stop arriving.
 */
using System;

namespace ZENLETIX.SimplSharp.Library.Components.Common
{
    public interface IProcessor
    {
        ushort Id { get; }
        void RegistrationFinished();
        void DebugMessage(DebugTypes Type, string msg);
        void DebugMessage(DebugTypes Type, string format, params object[] args);
    }

    public interface IProcessor<REQ> : IProcessor
    {
        void Enqueue(object sender, REQ request);
        void Enqueue(object sender, REQ request, QueuePriorities priority);
    }
}
