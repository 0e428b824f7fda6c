/*
 * Handler signature for events that deliver EventEventArgs along with their sender.
 */
using Crestron.SimplSharp;

using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Events
{
    public delegate void EventInfoEventHandler(object sender, EventEventArgs args);
}
