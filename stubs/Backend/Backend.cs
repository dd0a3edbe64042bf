// Stand-in for the game's backend (the recieve.php and send.php pages that DBManager posts to),
// serving accounts from a JSON file over HTTP on 127.0.0.1. Answers are plain text, as DBManager expects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

public class Backend : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string accountsPath;
    readonly object fileLock = new object();
    readonly Thread thread;
    static readonly JsonSerializerOptions WriteOptions =
        new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public Backend(int port, string accountsPath)
    {
        this.accountsPath = accountsPath;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        thread = new Thread(Loop) { IsBackground = true, Name = "Backend" };
        thread.Start();
    }

    public void Dispose()
    {
        if (listener.IsListening) listener.Stop();
        listener.Close();
        thread.Join(2000);
    }

    void Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; } // listener stopped
            try { Reply(ctx, 200, Handle(ctx.Request)); }
            catch (Exception e) { try { Reply(ctx, 500, e.Message); } catch (Exception) { } }
        }
    }

    static void Reply(HttpListenerContext ctx, int status, string text)
    {
        byte[] body = Encoding.UTF8.GetBytes(text);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }

    string Handle(HttpListenerRequest req)
    {
        string path = req.Url.AbsolutePath;
        bool recieve = path.EndsWith("recieve.php"), send = path.EndsWith("send.php");
        if (req.HttpMethod != "POST" || !(recieve || send)) return "not found";

        string body;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        var form = ParseForm(body);
        form.TryGetValue("session", out string session);
        form.TryGetValue("password", out string password);
        string field = null, value = null;
        foreach (var kv in form)
            if (kv.Key != "session" && kv.Key != "password") { field = kv.Key; value = kv.Value; break; }

        lock (fileLock)
        {
            var accounts = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(accountsPath));
            var account = accounts.Find(a => a.TryGetValue("session", out string s) && s == session);
            if (session == null || account == null) return "session invalid";
            if (!account.TryGetValue("password", out string pw) || pw != password) return "password invalid";

            if (recieve)
                return field != null && account.TryGetValue(field, out string v) ? v : "field invalid";

            if (field == null || !account.ContainsKey(field)) return "change unsuccessful";
            account[field] = value;
            File.WriteAllText(accountsPath, JsonSerializer.Serialize(accounts, WriteOptions));
            return field + " changed";
        }
    }

    static Dictionary<string, string> ParseForm(string body)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            string val = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            if (!form.ContainsKey(key)) form[key] = val;
        }
        return form;
    }

    public static void Main(string[] args)
    {
        int port = 8080;
        string accounts = "accounts.json";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--accounts") accounts = args[++i];
        }
        using (new Backend(port, accounts))
        {
            Console.WriteLine($"Backend listening on http://127.0.0.1:{port}/ (accounts: {Path.GetFullPath(accounts)})");
            // Run until killed or stdin closes.
            while (Console.In.ReadLine() != null) { }
        }
    }
}
