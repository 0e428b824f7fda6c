/*
 * Handler signature used by IVariableComponent.OnInitializationChange to deliver
 * InitializationEventArgs.
 */
using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void InitializationEventHandler(object sender, InitializationEventArgs args);
}
