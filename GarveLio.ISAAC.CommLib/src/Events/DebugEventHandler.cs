using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.Events
{
    // This event handler is used to trigger a DEBUG event for the module that
    // owns the ISAAC communications component.
    public delegate void DebugEventHandler(object sender, DebugEventArgs args);
}
