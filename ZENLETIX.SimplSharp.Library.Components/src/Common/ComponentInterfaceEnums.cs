/*
 * Shared enumerations for the severity of debug messages and the priority of queued requests.
 */
namespace ZENLETIX.SimplSharp.Library.Components.Common
{
    public enum DebugTypes
    {
        Error,
        Info
    }

    public enum QueuePriorities
    {
        Cmd,
        Query
    }
}
