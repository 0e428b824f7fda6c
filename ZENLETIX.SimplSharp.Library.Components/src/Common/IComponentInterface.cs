/*
 * Base contracts for an initialization check and reset, a component's identity and the id of its
 * command processor, and a polling hook.
 */
namespace ZENLETIX.SimplSharp.Library.Components.Common
{
    public interface IInitialize
    {
        bool IsInitialized();
        void Reinitialize();
    }

    public interface IComponent : IInitialize
    {
        ushort Id { get; }
        /// <summary>
        /// Registrants matches this against IProcessor.Id to pair a component with its processor.
        /// </summary>
        ushort CommandProcessorId { get; }

        void UpdateMainProcess(IProcessor processor);
        void GetInitialized();
    }

    public interface IPollable
    {
        void Poll();
    }
}
