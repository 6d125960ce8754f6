// Stand-in for the crossover function server, which these machines can't reach. The game POSTs
// the JSON {usA, usB, t} (two character names and a session ticket in hex) to <base>/ocmf and
// reads a one-letter reply, A to E. The real server checks that the player owns another game;
// like a store stand-in, this one answers "C" (the game is not owned) unless its caller sets
// another reply.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class CrossoverServer : IDisposable
{
    public record Claim(string UserA, string UserB, string Ticket);

    private readonly HttpListener listener = new HttpListener();

    /// <summary>The base that the game's crossover setting points at, e.g. http://127.0.0.1:5080/.</summary>
    public string BaseUrl { get; }

    public string Reply { get; set; } = "C";

    /// <summary>Every well-formed claim received, in order.</summary>
    public ConcurrentQueue<Claim> Claims { get; } = new ConcurrentQueue<Claim>();

    public CrossoverServer(int port)
    {
        BaseUrl = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        Task.Run(Serve);
    }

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
                return;
            }
            Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        using HttpListenerResponse response = context.Response;
        if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/ocmf")
        {
            response.StatusCode = 404;
            return;
        }
        try
        {
            using StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            using JsonDocument body = JsonDocument.Parse(reader.ReadToEnd());
            JsonElement root = body.RootElement;
            Claims.Enqueue(new Claim(root.GetProperty("usA").GetString(), root.GetProperty("usB").GetString(),
                root.GetProperty("t").GetString()));
        }
        catch (Exception)
        {
            // Not the JSON {usA, usB, t}.
            response.StatusCode = 400;
            return;
        }
        byte[] reply = Encoding.UTF8.GetBytes(Reply);
        response.ContentType = "text/plain";
        response.OutputStream.Write(reply, 0, reply.Length);
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }
}
