/*
 * An analog variable that exposes the variable's last value as a ushort and passes outgoing values
 * through an IsaacInputAnalog. CreateVariable enqueues a create request of the analog type. The
 * request is built from the processor's address and module id plus this component's configured
 * reference, name and description.
 */
using ZENLETIX.SimplSharp.Library.Components;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.Registration;
using ZENLETIX.SimplSharp.Library.Components.States;
using ZENLETIX.SimplSharp.Library.IO.Utilities;
using ZENLETIX.SimplSharp.Library.Web.Http;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.IsaacSupport;
using GarveLio.ISAAC.CommLib.ProtocolSupport;

namespace GarveLio.ISAAC.CommLib.Components
{
    public class AnalogVariableComponent : AVariableComponent<ushort, IsaacInputAnalog>
    {
        public AnalogVariableComponent() : base()
        {
            InputValue = new IsaacInputAnalog();
        }

        public override ushort CurrentValue
        {
            get
            {
                try
                {
                    // Parse throws for a null LastValue before initialization, for non-numeric
                    // text, or for a value outside 0 to 65535 such as "70000". The catch turns
                    // each of these cases into 0.
                    return ushort.Parse(base.LastValue);
                }
                catch
                {
                    return 0;   
                }
            }
        }

        public override void UpdateValue(ushort value)
        {
            InputValue.Value = value;
        }

        public override bool IsUpdated()
        {
            return InputValue.IsUpdated();
        }

        public override ushort ProcessValue()
        {
            return InputValue.ProcessValue();
        }

        protected override void CreateVariable()
        {
            // Relies on listener being set; the base GetInitialized calls this only once a
            // processor is present.
            this.listener.Enqueue(this, ProtocolUtil.CreateVariable(this.listener.IPAddress, this.listener.ModuleId, this.ExternalRef, this.DisplayName, this.Description, VariableTypes.Analog));
        }
    }
}
