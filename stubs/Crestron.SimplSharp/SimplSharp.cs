// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp): timers, locks, console, error log and DNS over .NET's own library.
using System;

namespace Crestron.SimplSharp
{
    public delegate void CTimerCallbackFunction(object userSpecific);

    /// <summary>Calls back once, on a pool thread, after the given milliseconds; Reset arms it again.</summary>
    public class CTimer : IDisposable
    {
        private readonly System.Threading.Timer timer;

        public CTimer(CTimerCallbackFunction callbackFunction, long dueTime)
        {
            timer = new System.Threading.Timer(state => callbackFunction(null), null, dueTime, System.Threading.Timeout.Infinite);
        }

        public void Reset(long dueTime)
        {
            timer.Change(dueTime, System.Threading.Timeout.Infinite);
        }

        public void Stop()
        {
            timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>A re-entrant lock, as the processor's critical section is.</summary>
    public class CCriticalSection
    {
        public void Enter()
        {
            System.Threading.Monitor.Enter(this);
        }

        public void Leave()
        {
            System.Threading.Monitor.Exit(this);
        }
    }

    public static class CrestronConsole
    {
        public static void PrintLine(string message, params object[] args)
        {
            Console.WriteLine(args.Length > 0 ? string.Format(message, args) : message);
        }
    }

    public static class ErrorLog
    {
        public static void Exception(string message, Exception ex)
        {
            // Writes the message and the exception to standard error, unlike the SDK, which
            // records them in the processor's error log.
            Console.Error.WriteLine("{0}: {1}", message, ex);
        }
    }

    public static class Interlocked
    {
        public static int Increment(ref int location)
        {
            return System.Threading.Interlocked.Increment(ref location);
        }
    }

    public class IPHostEntry
    {
        public System.Net.IPAddress[] AddressList { get; internal set; }
    }

    public static class Dns
    {
        public static IPHostEntry GetHostEntry(string hostNameOrAddress)
        {
            return new IPHostEntry { AddressList = System.Net.Dns.GetHostEntry(hostNameOrAddress).AddressList };
        }
    }
}

namespace Crestron.SimplSharp.Reflection
{
    public static class ReflectionExtensions
    {
        /// <summary>The SDK's CType: here the type itself, which carries its Assembly.</summary>
        public static Type GetCType(this Type type)
        {
            return type;
        }
    }
}

namespace Crestron.SimplSharp.Cryptography
{
    public class MD5 : IDisposable
    {
        private readonly System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        public static MD5 Create()
        {
            return new MD5();
        }

        public byte[] ComputeHash(byte[] buffer)
        {
            return md5.ComputeHash(buffer);
        }

        public void Dispose()
        {
            md5.Dispose();
        }
    }
}

namespace Crestron.SimplSharp.WebScripting
{
    /// <summary>Plain stand-in for the processor's web-scripting (CWS) request context.</summary>
    public class HttpCwsContext
    {
    }

    public interface IHttpCwsHandler
    {
        void ProcessRequest(HttpCwsContext context);
    }
}
