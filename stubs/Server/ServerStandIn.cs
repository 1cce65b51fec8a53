// Stand-in for the game's servers: the web service (reply files from a folder), the master server and one game server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class ServerStandIn
{
    public const char End = (char)4;

    public int webPort, gamePort, masterPort;
    public string wwwDir;
    // MD5 hex of the game server's password, "" for none; set by CreateMultiplayerServerPacket.
    public string password = "";
    public event Action<string> Log;

    private HttpListener web;
    private TcpListener master, game;
    private List<TcpClient> clients = new List<TcpClient>();
    private Dictionary<string, string> sharedMaps = new Dictionary<string, string>();
    private int nextClient = 1;

    public ServerStandIn(int webPort, int gamePort, int masterPort, string wwwDir)
    {
        this.webPort = webPort;
        this.gamePort = gamePort;
        this.masterPort = masterPort;
        this.wwwDir = wwwDir;
    }

    public void Start()
    {
        web = new HttpListener();
        web.Prefixes.Add("http://127.0.0.1:" + webPort + "/");
        web.Start();
        master = new TcpListener(IPAddress.Loopback, masterPort);
        master.Start();
        game = new TcpListener(IPAddress.Loopback, gamePort);
        game.Start();
        Write("web service on http://127.0.0.1:" + webPort + "/mm/ (replies from " + Path.GetFullPath(wwwDir) + ")");
        Write("master server on 127.0.0.1:" + masterPort);
        Write("game server on 127.0.0.1:" + gamePort);
        Background(WebLoop);
        Background(() => AcceptLoop(master, HandleMaster));
        Background(() => AcceptLoop(game, HandleGame));
    }

    public void Stop()
    {
        web.Close();
        master.Stop();
        game.Stop();
        lock (clients)
        {
            foreach (TcpClient c in clients)
                c.Close();
            clients.Clear();
        }
    }

    // Sends a console line "TypeName {json}" to every game client as "TypeName\n{json}" + End.
    public void SendLine(string typeNameSpaceJson)
    {
        string[] parts = typeNameSpaceJson.Split(' ', 2);
        if (parts.Length < 2)
        {
            Write("expected: TypeName {json}");
            return;
        }
        byte[] data = Encoding.UTF8.GetBytes(parts[0] + "\n" + parts[1] + End);
        int sent = 0;
        lock (clients)
        {
            foreach (TcpClient c in clients.ToArray())
            {
                try
                {
                    c.GetStream().Write(data, 0, data.Length);
                    sent++;
                }
                catch (Exception)
                {
                    clients.Remove(c);
                }
            }
        }
        Write("sent " + parts[0] + " to " + sent + " client(s)");
    }

    private void Write(string line)
    {
        Log?.Invoke(line);
    }

    private static void Background(ThreadStart run)
    {
        new Thread(run) { IsBackground = true }.Start();
    }

    private void AcceptLoop(TcpListener listener, Action<TcpClient> handle)
    {
        try
        {
            while (true)
            {
                TcpClient c = listener.AcceptTcpClient();
                c.NoDelay = true;
                Background(() =>
                {
                    try { handle(c); }
                    catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
                    lock (clients)
                        clients.Remove(c);
                    c.Close();
                });
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }  // listener stopped
    }

    // Each message sent on the connection, split on End, until the peer closes.
    private static IEnumerable<string> Messages(TcpClient c)
    {
        StreamReader reader = new StreamReader(c.GetStream(), new UTF8Encoding(false));
        StringBuilder pending = new StringBuilder();
        char[] buffer = new char[4096];
        int n;
        while ((n = reader.Read(buffer, 0, buffer.Length)) > 0)
        {
            pending.Append(buffer, 0, n);
            string[] parts = pending.ToString().Split(End);
            pending.Clear().Append(parts[parts.Length - 1]);
            foreach (string m in parts.Take(parts.Length - 1))
                if (m.Length > 0)
                    yield return m;
        }
    }

    private static void Answer(TcpClient c, string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text + End);
        c.GetStream().Write(data, 0, data.Length);
    }

    private static string Show(string packet)
    {
        int nl = packet.IndexOf('\n');
        return nl < 0 ? packet : packet.Substring(0, nl) + " " + packet.Substring(nl + 1);
    }

    private void HandleMaster(TcpClient c)
    {
        bool answered = false;
        foreach (string m in Messages(c))
        {
            Write("master: " + Show(m));
            if (m.StartsWith("CreateMultiplayerServerPacket\n"))
            {
                using (JsonDocument doc = JsonDocument.Parse(m.Substring(m.IndexOf('\n') + 1)))
                    password = doc.RootElement.TryGetProperty("password", out JsonElement pw) && pw.ValueKind == JsonValueKind.String ? pw.GetString() : "";
                Write("game server password is now " + (password.Length == 0 ? "none" : password));
            }
            if (!answered)
            {
                Answer(c, "127.0.0.1:" + gamePort);
                answered = true;
            }
        }
        Write("master: connection closed");
    }

    private void HandleGame(TcpClient c)
    {
        int id = Interlocked.Increment(ref nextClient) - 1;
        bool first = true;
        foreach (string m in Messages(c))
        {
            if (first)
            {
                first = false;
                string[] fields = m.Split('\t');
                if (fields.Length == 2)
                    Write("client " + id + " reconnects: key " + fields[0] + ", last packet " + fields[1]);
                else
                {
                    // username, authid, [md5 password,] steamid; a line without a password (the host) gets in
                    Write("client " + id + " joins: " + m.Replace('\t', ' '));
                    if (password.Length > 0 && fields.Length >= 4 && fields[2] != password)
                    {
                        Answer(c, "Wrong password");
                        // Kept open until the client closes it: the client still sends its DisconnectPacket.
                        Write("client " + id + " refused: wrong password");
                        continue;
                    }
                    Answer(c, "ok");
                }
                lock (clients)
                    clients.Add(c);
                continue;
            }
            Write("client " + id + ": " + Show(m));
        }
        Write("client " + id + " left");
    }

    private void WebLoop()
    {
        try
        {
            while (true)
            {
                HttpListenerContext ctx = web.GetContext();
                try { HandleWeb(ctx); }
                catch (Exception e) { Write("web: " + e.Message); }
                ctx.Response.Close();
            }
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { }  // listener closed
    }

    private void HandleWeb(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string path = req.Url.AbsolutePath;
        List<KeyValuePair<string, string>> query = ParsePairs(req.Url.Query.TrimStart('?'));
        Dictionary<string, string> form = new Dictionary<string, string>();
        if (req.HttpMethod == "POST")
        {
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string type = req.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
                form = ParseMultipart(body, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
            else
                foreach (var kv in ParsePairs(body))
                    form[kv.Key] = kv.Value;
        }
        Write("web: " + req.HttpMethod + " " + req.Url.PathAndQuery + (req.HttpMethod == "POST" ? " fields: " + string.Join(", ", form.Keys) : ""));

        string name = path.StartsWith("/mm/") ? path.Substring(4) : "";
        string reply = null;
        if (name == "sharemap.php")
            reply = ShareMap(req.HttpMethod, query, form);
        else if (name.EndsWith(".php") && !name.Contains('/'))
        {
            string file = Path.Combine(wwwDir, name);
            foreach (var kv in query)
            {
                string specific = file + "@" + kv.Key + "=" + kv.Value;
                if (File.Exists(specific))
                {
                    file = specific;
                    break;
                }
            }
            if (File.Exists(file))
                reply = File.ReadAllText(file);
        }

        if (reply == null)
        {
            ctx.Response.StatusCode = 404;
            Write("web: 404");
            return;
        }
        byte[] data = Encoding.UTF8.GetBytes(reply);
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        ctx.Response.ContentLength64 = data.Length;
        ctx.Response.OutputStream.Write(data, 0, data.Length);
    }

    private string ShareMap(string method, List<KeyValuePair<string, string>> query, Dictionary<string, string> form)
    {
        lock (sharedMaps)
        {
            if (method == "POST" && form.ContainsKey("map_code"))
            {
                string code;
                Random random = new Random();
                do
                    code = new string(Enumerable.Range(0, 5).Select(i => "abcdefghijklmnopqrstuvwxyz0123456789"[random.Next(36)]).ToArray());
                while (sharedMaps.ContainsKey(code));
                sharedMaps[code] = form["map_code"];
                Write("web: map shared as " + code);
                return "done " + code;
            }
            string asked = query.Where(kv => kv.Key == "share_code").Select(kv => kv.Value.ToLowerInvariant()).FirstOrDefault();
            return asked != null && sharedMaps.ContainsKey(asked) ? "done " + sharedMaps[asked] : "unknown code";
        }
    }

    private static List<KeyValuePair<string, string>> ParsePairs(string text)
    {
        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            pairs.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : ""));
        }
        return pairs;
    }

    // Each part: headers with Content-Disposition name="...", a blank line, then the value.
    private static Dictionary<string, string> ParseMultipart(string body, string boundary)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        foreach (string part in body.Split("--" + boundary))
        {
            int split = part.IndexOf("\r\n\r\n");
            int at = part.IndexOf("name=\"");
            if (split < 0 || at < 0 || at > split)
                continue;
            string name = part.Substring(at + 6, part.IndexOf('"', at + 6) - at - 6);
            string value = part.Substring(split + 4);
            fields[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
        }
        return fields;
    }
}
