/*
 * Pairs an arbitrary sender object with the ProtocolUtil.RequestType of a request. The class has
 * no behaviour of its own.
 */
using GarveLio.ISAAC.CommLib.IsaacSupport;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using GarveLio.ISAAC.CommLib.Components;
using Newtonsoft.Json;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Web.Http;

namespace GarveLio.ISAAC.CommLib.Models
{
    public class Briefcase
    {
        public object Sender { get; set; }

        public ProtocolUtil.RequestType RequestType { get; set; }
    }
}
