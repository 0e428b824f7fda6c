/*
 * Callback contract that receives a response together with the request it answers.
 */
namespace ZENLETIX.SimplSharp.Library.Components.Common
{
    public interface IResponseHandler<REQ, RESP>
    {
        void ProcessResponse(RESP response, REQ request);
    }
}
