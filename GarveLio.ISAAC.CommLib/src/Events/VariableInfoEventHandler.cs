/*
 * Handler signature for events that deliver VariableEventArgs along with their sender.
 */
using Crestron.SimplSharp;

using GarveLio.ISAAC.CommLib;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void VariableInfoEventHandler(object sender, VariableEventArgs args);
}
