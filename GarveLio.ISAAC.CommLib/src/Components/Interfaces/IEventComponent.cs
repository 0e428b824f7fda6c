/*
 * Contracts for event components, which are configured and then triggered, and for event states
 * that consume EventInfo values and report a unique id.
 */
using System;
using Crestron.SimplSharp;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Components
{
    public interface IEventComponent
    {
        string ExternalRef { get; }
        string DisplayName { get; }
        string Description { get; }
        string EventId { get; }
        DateTime LastTriggeredTime { get; }

        /// <summary>
        /// The arguments supply the processor id and the three strings that ExternalRef,
        /// DisplayName and Description expose.
        /// </summary>
        void Configure(ushort CommandProcessorId, string ExternalRef, string DisplayName, string Description);
        void TriggerEvent();
    }

    public interface IEventState
    {
        void ProcessEvent(EventInfo evt);
        string GetUniqueId();
    }
}
