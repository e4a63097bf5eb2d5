// Starts the program under Mono on Linux: it sits beside OpenGuide.exe (so Application.StartupPath
// stays the program's folder), starts the DataReceived pump that stands in for the Windows serial
// driver's event (see SerialPump), then runs the program's own entry point.
using System;
using System.IO;
using System.Reflection;

namespace Launcher
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            SerialPump.Pump.Start();
            Assembly program = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpenGuide.exe"));
            program.EntryPoint.Invoke(null, program.EntryPoint.GetParameters().Length == 0 ? null : new object[] { args });
        }
    }
}
