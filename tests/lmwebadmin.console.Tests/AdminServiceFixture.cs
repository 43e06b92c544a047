/*
 * Launches two copies of the stub admin service as child dotnet processes on free loopback ports,
 * the second demanding Basic credentials, and runs the console program the same way to capture its
 * exit code and standard output. Both services stay up as long as the fixture does and are killed
 * in Dispose. Their redirected output is drained with BeginOutputReadLine, so the service's
 * console lines do not fill the pipe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SolriVex.Admin.ConsoleApp.Tests
{
    // Starts the stand-in admin service from the test output folder, once without and once with credentials.
    public class AdminServiceFixture : IDisposable
    {
        public const string Username = "admin";
        public const string Password = "s3cret";

        private readonly List<Process> _services = new List<Process>();

        public AdminServiceFixture()
        {
            this.ServiceUrl = Start();
            this.SecuredServiceUrl = Start("--username", Username, "--password", Password);
        }

        public string ServiceUrl { get; private set; }

        public string SecuredServiceUrl { get; private set; }

        /// <summary>
        /// Reads all output before WaitForExit, so the child does not stall on a full pipe; the
        /// exit code is read only after exit.
        /// </summary>
        public static (int ExitCode, string Output) RunLmWebAdmin(params string[] args)
        {
            using (Process process = StartDotnet("lmwebadmin.dll", args))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        private static Process StartDotnet(string assembly, IEnumerable<string> args)
        {
            // Runs assemblies with the dotnet host from the test output folder, so lmwebadmin.dll
            // and AdminService.dll must be copied there.
            var startInfo = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
            startInfo.ArgumentList.Add(assembly);
            foreach (string arg in args)
            {
                startInfo.ArgumentList.Add(arg);
            }

            return Process.Start(startInfo);
        }

        private string Start(params string[] args)
        {
            // Binding port 0 gets a free port from the OS; the listener is stopped so that the
            // service can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string url = "http://127.0.0.1:" + port;
            Process service = StartDotnet("AdminService.dll", new[] { "--urls", url }.Concat(args));
            service.BeginOutputReadLine();
            _services.Add(service);

            // Polls by connecting every 100 ms. After 300 failed attempts (about 30 s), or once
            // the service has exited, the filter no longer matches and the SocketException
            // propagates out of the constructor.
            for (int attempt = 0; ; ++attempt)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return url;
                    }
                }
                catch (SocketException) when (attempt < 300 && !service.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Kills every started service; the class fixture is shared by all tests in the class, so
        /// this runs once after them.
        /// </summary>
        public void Dispose()
        {
            foreach (Process service in _services)
            {
                service.Kill();
                service.Dispose();
            }
        }
    }
}
