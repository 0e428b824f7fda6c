using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void IntegerEventHandler(object sender, IntegerEventArgs args);
}
