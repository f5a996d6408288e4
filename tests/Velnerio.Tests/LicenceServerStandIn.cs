/*
 * Starts the licence stub as a separate python3 process on a free loopback port, exports its base
 * URL in VELNERIO_LICENSE_SERVER, and waits until the port accepts connections. Dispose clears the
 * variable and kills the process, swallowing an InvalidOperationException from Kill.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Velnerio.Tests
{
    // Runs stubs/LicenseServer/license_server.py on 127.0.0.1 and points the program at it.
    public sealed class LicenceServerStandIn : IDisposable
    {
        private readonly Process server;

        public LicenceServerStandIn()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // the stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(dir, "Velnerio.csproj"))) dir = Directory.GetParent(dir).FullName;
            server = Process.Start(new ProcessStartInfo("python3", $"\"{System.IO.Path.Combine(dir, "stubs", "LicenseServer", "license_server.py")}\" {port}") { UseShellExecute = false });
            Environment.SetEnvironmentVariable("VELNERIO_LICENSE_SERVER", $"http://127.0.0.1:{port}/api/dura/");
            // Polls up to 100 times, 50 ms apart (about five seconds), returning at the first
            // successful connect and otherwise falling through without an error.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { System.Threading.Thread.Sleep(50); }
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VELNERIO_LICENSE_SERVER", null);
            try { server.Kill(); } catch (InvalidOperationException) { }
        }
    }
}
