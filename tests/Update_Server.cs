// Starts the update server stand-in (stubs/UpdateServer) for a test class, with a catalogue that
// holds Menu and C001, and makes it the HTTP proxy of WebRequest.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// As an xUnit class fixture, one server process serves a whole test class; it is created
    /// before that class's first test and disposed after its last.
    /// </summary>
    public sealed class Update_Server : IDisposable
    {
        private readonly Process server;
        /// <summary>
        /// Captured when the fixture is created, so Dispose can put back the proxy that was in
        /// place before.
        /// </summary>
        private readonly IWebProxy previous_Proxy = WebRequest.DefaultWebProxy;

        public Update_Server()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vg_tests", "server_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string catalogue = Path.Combine(dir, "catalogue.txt");
            File.WriteAllLines(catalogue, new[] { "Menu@1.1@http://updates.example/files/Menu.exe", "C001@2.0@http://updates.example/files/C001.exe" });

            // Port 0 lets the system pick a free loopback port; the probe is stopped so the server
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ProcessStartInfo psi = new ProcessStartInfo("dotnet");
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UpdateServer.dll"));
            psi.ArgumentList.Add(port.ToString());
            psi.ArgumentList.Add(catalogue);
            psi.RedirectStandardOutput = true;
            server = Process.Start(psi);
            // Blocks until the server prints its listening line, so no test sends a request before
            // the server is up.
            server.StandardOutput.ReadLine();

            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = previous_Proxy;
            server.Kill();
            server.WaitForExit();
        }
    }
}
