// Stand-in for the licence server, which cannot be had here. A small HTTP server on 127.0.0.1 that
// speaks APIClient's protocol for real and always refuses: it reads the form body of any
// "license/..." POST, checks the request's hash (Base64 SHA-256 of "key:value;...;rand:R" over the
// once-URL-encoded values, "hash" left out) and answers with a refusal (status_code 401,
// success false), sent as URL-encoded JSON + "<HASH>" + Base64 SHA-256 of (that JSON + the
// request's rand). A request whose hash does not check out is refused as well.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

namespace LicenceServer;

public sealed class RefusingLicenceServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Task _loop;

    /// <summary>The address to put into APIClient.Base, ending in a slash.</summary>
    public string BaseAddress { get; }

    /// <summary>How many requests arrived with a hash that checked out.</summary>
    public int ValidRequests { get; private set; }

    /// <summary>The endpoints called, in order, e.g. "license/validate".</summary>
    public List<string> Endpoints { get; } = new();

    public RefusingLicenceServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseAddress = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(BaseAddress);
        _listener.Start();
        _loop = Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }
            Handle(context);
        }
    }

    private void Handle(HttpListenerContext context)
    {
        string endpoint = context.Request.Url!.AbsolutePath.TrimStart('/');
        lock (Endpoints) Endpoints.Add(endpoint);

        string body;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();

        // Form decoding once gives the values as the client hashed them (URL-encoded once).
        var fields = body.Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split('=', 2))
            .Select(kv => (Key: HttpUtility.UrlDecode(kv[0]), Value: kv.Length > 1 ? HttpUtility.UrlDecode(kv[1]) : ""))
            .ToList();

        string rand = fields.FirstOrDefault(f => f.Key == "rand").Value ?? "";
        string received = fields.FirstOrDefault(f => f.Key == "hash").Value ?? "";
        string expected = Hash(string.Join(";", fields.Where(f => f.Key != "hash").Select(f => $"{f.Key}:{f.Value}")));

        string message;
        if (!endpoint.StartsWith("license/") || context.Request.HttpMethod != "POST")
            message = "Unbekannte Anfrage.";
        else if (received != expected)
            message = "Die Anfrage ist ungültig.";
        else
        {
            ValidRequests++;
            message = "Die Lizenz wurde abgelehnt.";
        }

        string json = JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["status_code"] = 401,
            ["success"] = false,
            ["message"] = message
        });
        string answer = HttpUtility.UrlEncode(json) + "<HASH>" + Hash(json + rand);

        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = 401;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static string Hash(string data)
    {
        return Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(data)));
    }

    public void Dispose()
    {
        _listener.Stop();
        _listener.Close();
        try { _loop.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
    }
}
