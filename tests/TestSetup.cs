using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestSetup
    {
        // The tests block pool threads while they wait; timers and HTTP callbacks need threads of their own.
        [ModuleInitializer]
        internal static void Init()
        {
            // Up to this minimum the pool adds threads at once; past it, only slowly.
            ThreadPool.SetMinThreads(32, 32);
        }
    }
}
