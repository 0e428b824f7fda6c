/*
 * Generic component contract that ties a typed request processor to response handling, and also
 * takes subscription responses that arrive without a request.
 */
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.States;

namespace ZENLETIX.SimplSharp.Library.Components.Common
{
    public interface IComponent<REQ, RESP> : IResponseHandler<REQ, RESP>, IComponent
    {
        IProcessor<REQ> Processor { get; }
        void ProcessSubscription(RESP response);
    }
}
