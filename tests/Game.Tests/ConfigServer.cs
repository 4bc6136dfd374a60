// Serves the remote child-protection settings on a loopback port that the host mapping points at: each request
// for a named file gets its body, any other a 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public sealed class ConfigServer : IDisposable
{
    public const string AppFile = "childprotection-config_YOUR_APP_ID.json";
    public const string DefaultFile = "childprotection-config.json";

    /// <summary>
    /// Paths of the requests received, in arrival order. The serving thread adds to this list under
    /// a lock on the list itself.
    /// </summary>
    public readonly List<string> Requests = new List<string>();
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, string> files;

    public ConfigServer(Dictionary<string, string> files)
    {
        this.files = files;
        // FreePort's port is free only at the moment it is probed. The listener binds it on the
        // next lines.
        int port = FreePort();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // Requests for appconfig.example now reach this listener. Dispose clears the whole map,
        // not just this entry.
        Host.Settings.HostMap["appconfig.example"] = "127.0.0.1:" + port;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    // The body of a file of stubs/appconfig/childprotection, as the tests' build output holds it.
    public static string Shipped(string name)
    {
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appconfig", "childprotection", name));
    }

    /// <summary>
    /// Binding loopback port 0 makes the system pick an unused port. The port is read back and
    /// released at once.
    /// </summary>
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContext throws once Dispose has closed the listener, and that ends this thread.
            try { context = listener.GetContext(); } catch (Exception) { return; }
            lock (Requests) { Requests.Add(context.Request.Url.AbsolutePath); }
            // Only the last path segment is matched. So /a/b/childprotection-config.json and
            // /childprotection-config.json both serve the DefaultFile entry.
            bool found = files.TryGetValue(Path.GetFileName(context.Request.Url.AbsolutePath), out string body);
            byte[] bytes = Encoding.UTF8.GetBytes(found ? body : "not found");
            context.Response.StatusCode = found ? 200 : 404;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        Host.Settings.HostMap.Clear();
        listener.Close();
    }
}
