// Starts the device stand-in (not the device): links LINK to its pseudo-terminal, prints the
// port's path and serves until stopped.
using System;
using System.IO;
using System.Threading;

namespace AdapterDevice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            AdapterStandIn device = new AdapterStandIn();
            File.Delete(args[0]);
            File.CreateSymbolicLink(args[0], device.PortName);
            Console.WriteLine(device.PortName);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
