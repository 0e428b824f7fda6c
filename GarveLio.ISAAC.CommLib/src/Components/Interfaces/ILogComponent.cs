/*
 * Contract for a component that supplies a log key, severity and tags, and then handles the
 * LogResponseBody that comes back.
 */
using System.Collections.Generic;

using Crestron.SimplSharp;

using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.ProtocolSupport;

namespace GarveLio.ISAAC.CommLib.Components
{
    public interface ILogComponent
    {
        string LogKey { get; }
        LogTypes LogSeverity { get; }
        List<string> LogTags { get; }

        void ProcessLogResponse(LogResponseBody response);
    }
}
