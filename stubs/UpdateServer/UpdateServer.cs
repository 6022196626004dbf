// Replacement for the game's update server: answers the update check (a form POST of channel, packageName and os) with the newest release for that package and os from its own JSON file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public class UpdateServer
{
    readonly HttpListener listener = new HttpListener();
    readonly string releasesFile;

    public UpdateServer(int port, string releasesFile)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        this.releasesFile = releasesFile;
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            byte[] reply = Encoding.UTF8.GetBytes(Answer(new StreamReader(context.Request.InputStream).ReadToEnd()));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(reply);
            context.Response.Close();
        }
    }

    /// <summary>Shaped as the game's Root: {status, msg, content}; status 0 for a package and os with no release.</summary>
    public string Answer(string form)
    {
        var fields = form.Split('&').Select(p => p.Split('=')).ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
        fields.TryGetValue("packageName", out string package);
        fields.TryGetValue("os", out string os);
        JsonNode newest = JsonNode.Parse(File.ReadAllText(releasesFile)).AsArray()
            .Where(r => (string)r["packageName"] == package && r["os"].ToString() == os)
            .OrderByDescending(r => long.Parse((string)r["versionCode"]))
            .FirstOrDefault();
        var root = new JsonObject
        {
            ["status"] = newest == null ? 0 : 1,
            ["msg"] = newest == null ? "no release for " + package : "ok",
            ["content"] = newest?.DeepClone()
        };
        return root.ToJsonString();
    }

    public static void Main(string[] args)
    {
        int port = 8080;
        string file = Path.Combine(AppContext.BaseDirectory, "releases.json");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port")
            {
                port = int.Parse(args[i + 1]);
            }
            else if (args[i] == "--releases")
            {
                file = args[i + 1];
            }
        }
        new UpdateServer(port, file).Start();
        Console.WriteLine("Update server on http://127.0.0.1:" + port + "/ with " + file);
        Thread.Sleep(Timeout.Infinite);
    }
}
