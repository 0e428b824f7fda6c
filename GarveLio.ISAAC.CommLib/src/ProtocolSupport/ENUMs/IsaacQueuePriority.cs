/*
 * Priority levels passed to IIsaacProcessor.Enqueue, numbered from Cmd 0 to Query 2.
 */
using ZENLETIX.SimplSharp.Library.Web.Http;

namespace GarveLio.ISAAC.CommLib.ProtocolSupport
{
    public enum IsaacQueuePriority
    {
        Cmd = 0,
        Log = 1, 
        Query = 2
    }
}
