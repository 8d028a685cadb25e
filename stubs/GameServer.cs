// Stand-in for the game's web server: a small HTTP server bound to 127.0.0.1 that answers the
// paths the game's URLs name. The URLs stay as written; the host and the tests reach it through
// the standard HTTP proxy setting (http_proxy), so requests arrive with the whole URL.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer
{
    static TcpListener listener;
    static int keys;

    /// <summary>The latest version of the game, that action.php?action=get_version answers.</summary>
    public static string Version = "1.0";

    /// <summary>Starts it on a free port of 127.0.0.1 once, and returns the proxy address to set.</summary>
    public static string Start()
    {
        if (listener == null)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Serve()
    {
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            ThreadPool.QueueUserWorkItem(_ => Answer(client));
        }
    }

    static void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string body = request.Length > 1 ? Reply(request[1]) : null;
            string head = body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK";
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
            byte[] header = Encoding.ASCII.GetBytes(head + "\r\nContent-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>The answer to a path, or null where the server has none.</summary>
    public static string Reply(string target)
    {
        Uri uri = new Uri(new Uri("http://localhost"), target);
        DateTimeOffset now = DateTimeOffset.UtcNow;
        switch (uri.AbsolutePath)
        {
            case "/action.php":
                if (uri.Query == "?action=get_time")
                    return now.ToUnixTimeSeconds().ToString();
                if (uri.Query == "?action=get_version")
                    return Version;
                return null;
            case "/get_key.php":
                return (Interlocked.Increment(ref keys) * 7919 % 900000 + 100000).ToString();
            case "/getDay.php":
                return (now.ToUnixTimeSeconds() / 86400).ToString();
            default:
                return null;
        }
    }
}
