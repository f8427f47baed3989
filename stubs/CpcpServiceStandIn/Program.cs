// Plain stand-in for the Cpcp Windows service: a console program that hosts the service
// contract on this machine so that CpcpAPI can run without the real service.
using System;
using System.Threading;

namespace CpcpServiceStandIn
{
    public static class Program
    {
        /// <summary>
        /// Runs the stand-in until Enter or Ctrl+C, then sends the shutdown notice and closes.
        /// </summary>
        public static void Main()
        {
            CpcpStandInService service = new CpcpStandInService();
            service.Start();
            Console.WriteLine("Cpcp service stand-in listening on " + CpcpStandInService.Address + ". Press Enter or Ctrl+C to stop.");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            // Without console input ReadLine returns null at once; then only Ctrl+C stops.
            new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();

            service.Stop();
            Console.WriteLine("Cpcp service stand-in stopped.");
        }
    }
}
