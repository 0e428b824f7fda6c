using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void CommunicatingEventHandler(object sender, CommunicatingEventArgs args);
}
