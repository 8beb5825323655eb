/*
 * Picks a free loopback port, starts an HttpListener on it and serves requests in a background
 * loop until Dispose stops the listener. Each request is recorded before Answer runs, so a test
 * can set Answer at any point before its client call and read Requests afterwards.
 */
using System.Net;
using System.Net.Sockets;

namespace MelmeZo.Tests;

/// <summary>
/// A small HTTP listener on 127.0.0.1 standing for the device: it records each request and answers
/// it with what Answer returns.
/// </summary>
public sealed class FakeDevice : IDisposable
{
    public record Request(string Method, string Path, string Body, string? Cookie);
    public record Reply(int Status, string Body = "", string? SetCookie = null);

    private readonly HttpListener listener = new();

    public FakeDevice()
    {
        // Binding a TcpListener to port 0 lets the operating system pick a free port, which is
        // released at once for the HttpListener to take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        // Url carries the /api/v1 prefix that the client appends paths to, while the listener
        // prefix covers the whole host so every path is received.
        Url = $"http://127.0.0.1:{port}/api/v1";
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(Serve);
    }

    public string Url { get; }
    public List<Request> Requests { get; } = new();
    public Func<Request, Reply> Answer { get; set; } = _ => new Reply(200);

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                // Reached only when GetContextAsync fails after Dispose has stopped the listener;
                // the when filter lets any other error escape and fault the task.
                return;
            }

            using var reader = new StreamReader(context.Request.InputStream);
            var request = new Request(context.Request.HttpMethod, context.Request.Url!.AbsolutePath, await reader.ReadToEndAsync(), context.Request.Headers["Cookie"]);
            // The lock is needed because Serve runs on a pool thread while the test thread reads
            // Requests.
            lock (Requests)
            {
                Requests.Add(request);
            }

            Reply reply = Answer(request);
            context.Response.StatusCode = reply.Status;
            if (reply.SetCookie != null)
            {
                context.Response.Headers.Add("Set-Cookie", reply.SetCookie);
            }

            byte[] body = System.Text.Encoding.UTF8.GetBytes(reply.Body);
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }
}
