using Crestron.SimplSharp;

using Newtonsoft.Json.Linq;

using GarveLio.ISAAC.CommLib;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Components
{
    public interface IVariableComponent
    {
        ushort CommandProcessorId { get; }
        void Configure(ushort CommandProcessorId, string ExternalRef, string DisplayName, string Description);

        string Description { get; }
        string DisplayName { get; }
        /// <summary>
        /// Id is a ushort and VariableId is an int; they are separate members with different
        /// ranges.
        /// </summary>
        ushort Id { get; }

        event InitializationEventHandler OnInitializationChange;
        int VariableId { get; }

        // Tell if the variable has been updated since the last time it was
        // processed.
        bool IsUpdated();
    }

    /// <summary>
    /// Adds a typed value; code needing only metadata or the update flag can hold the base.
    /// </summary>
    public interface IVariableComponent<T> : IVariableComponent
    {
        // Return the value of the variable.
        T ProcessValue();
    }

    public interface IVariableState
    {
        void ProcessVariable(VariableInfo variable);
        string GetUniqueId();
    }
}
