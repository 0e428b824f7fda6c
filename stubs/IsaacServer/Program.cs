// Stand-in for the ISAAC server: dotnet run --project stubs/IsaacServer -- PORT [USERID:PIN:LEVEL ...]
using System;
using System.Linq;

namespace IsaacStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: IsaacServer PORT [USERID:PIN:LEVEL ...]");
                return;
            }

            IsaacServer server = new IsaacServer(int.Parse(args[0]), args.Skip(1));
            server.Start();
            Console.WriteLine("ISAAC stand-in listening on http://127.0.0.1:{0}/ (Ctrl+C stops it)", args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
