// Stand-in for the OPC server EXE, a Windows COM server that can't be had here.
// It prints its own file name and its arguments, waits DEMOSERVER_DELAY ms,
// then ends with the exit code DEMOSERVER_EXITCODE (both 0 when not set).

using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DemoServer
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine(Path.GetFileName(Assembly.GetEntryAssembly().Location) + " " + String.Join(" ", args));

            string delay = Environment.GetEnvironmentVariable("DEMOSERVER_DELAY");
            string exitCode = Environment.GetEnvironmentVariable("DEMOSERVER_EXITCODE");
            Thread.Sleep(String.IsNullOrEmpty(delay) ? 0 : Int32.Parse(delay));
            return String.IsNullOrEmpty(exitCode) ? 0 : Int32.Parse(exitCode);
        }
    }
}
