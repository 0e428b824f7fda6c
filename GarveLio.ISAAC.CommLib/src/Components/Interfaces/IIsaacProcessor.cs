/*
 * Contract for a processor of HTTP requests that also reports its address, module id,
 * communication state and initialization state.
 */
using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Http;

using GarveLio.ISAAC.CommLib.Components;
using GarveLio.ISAAC.CommLib.ProtocolSupport;

namespace GarveLio.ISAAC.CommLib.Components
{
    public interface IIsaacProcessor : ZENLETIX.SimplSharp.Library.Components.Common.IProcessor<ZENLETIX.SimplSharp.Library.Web.Http.HttpRequest>
    {
        string IPAddress { get; }
        string ModuleId { get; }
        bool IsCommunicating { get; }
        bool IsInitialized { get; }

        /// <summary>
        /// Queues a request on behalf of the sender, tagged with one IsaacQueuePriority level.
        /// </summary>
        void Enqueue(object sender, ZENLETIX.SimplSharp.Library.Web.Http.HttpRequest request, IsaacQueuePriority priority);
    }
}
