/*
 * Shared test helpers for free ports, fresh temporary folders, starting the local replication
 * service and polling until a condition holds.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ReplicationService;

static class Helpers
{
    public static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port; the listener is stopped at once, so
        // the port is likely, not certain, to stay free until a test binds it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static string NewFolder()
    {
        // Each call makes a new GUID-named folder under the temp path, so tests don't share files.
        var folder = Path.Combine(Path.GetTempPath(), "rep-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static ReplicationServiceStandIn StartService(int port, string folder)
    {
        var service = new ReplicationServiceStandIn(port, folder);
        service.Start();
        return service;
    }

    /// <summary>Waits up to seconds for condition.</summary>
    public static bool WaitFor(Func<bool> condition, int seconds)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        // The condition is checked before the first sleep and then every 200 ms; once the deadline
        // passes the method returns false instead of throwing.
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                return false;
            Thread.Sleep(200);
        }
        return true;
    }
}
