/*
 * Contract for inputs that record when they were last set and last updated, and report pending
 * updates.
 */
using System;

using Crestron.SimplSharp;

using Newtonsoft.Json;

using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.Events;

namespace GarveLio.ISAAC.CommLib.IsaacSupport
{
    public interface IIsaacInput
    {
        Boolean IsUpdated(); 
        DateTime LastSetTime { get; }
        DateTime LastUpdatedTime { get; }
    }
}
