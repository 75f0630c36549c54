// The backend replacement the job tests run against, started in this process on a free loopback port.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

/// <summary>The backend the job tests share: started once per test process.</summary>
public static class ServerTests
{
    internal static readonly string Store = Path.Combine(Path.GetTempPath(), "tests-backend-" + Environment.ProcessId);
    internal static readonly Lazy<string> Backend = new Lazy<string>(() =>
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        if (Directory.Exists(Store)) Directory.Delete(Store, true);
        Environment.SetEnvironmentVariable("SERVER_DATA", Store);
        // The server's Program has top-level statements: its entry point runs it (until the test process ends).
        var main = Assembly.Load("Server").EntryPoint;
        new Thread(() => main.Invoke(null, new object[] { new[] { "--urls", "http://127.0.0.1:" + port } })) { IsBackground = true }.Start();
        var sw = Stopwatch.StartNew();
        while (true)
        {
            try { using var c = new TcpClient(); c.Connect(IPAddress.Loopback, port); break; }
            catch (SocketException) when (sw.Elapsed.TotalSeconds < 30) { Thread.Sleep(100); }
        }
        return "http://127.0.0.1:" + port;
    });
}
