/*
 * Specializes the analog variable component for digital variables: it reports the stored text
 * value as a 0/1 number and registers the variable on the server with the digital type instead of
 * the analog one.
 */
using Newtonsoft.Json;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Web.Common;
using ZENLETIX.SimplSharp.Library.Web.Http;
using GarveLio.ISAAC.CommLib.Models;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using GarveLio.ISAAC.CommLib.IsaacSupport;

namespace GarveLio.ISAAC.CommLib.Components
{
    public class DigitalVariableComponent : AnalogVariableComponent
    {
        public override ushort CurrentValue
        {
            // The comparison is exact and case-sensitive, so only "true" yields 1, while "True",
            // "1", an empty string or null all yield 0.
            get { return this.LastValue == "true" ? (ushort)1 : (ushort) 0; }
        }

        protected override void CreateVariable()
        {
            listener.Enqueue(this, ProtocolUtil.CreateVariable(listener.IPAddress, listener.ModuleId, ExternalRef, DisplayName, Description, VariableTypes.Digital));
        }
    }
}
