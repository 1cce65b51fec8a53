using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the player does: scenes from the player's definitions, frames, typed commands, and the server stand-in on free ports.</summary>
public static class Harness
{
    static bool registered;
    static ServerStandIn server;
    public static readonly List<string> Log = new List<string>();
    public static readonly List<string> ServerLog = new List<string>();
    static readonly string root = FindRoot();

    static string FindRoot()
    {
        string d = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "Game.sln"))) d = Path.GetDirectoryName(d);
        return d;
    }

    /// <summary>A fresh working folder holding a copy of data/, then the scene loaded from its definition.</summary>
    public static void Start(string scene = "menu", bool sameFolder = false)
    {
        Runtime.Shutdown();
        Runtime.Step(0.02f);
        if (!registered) { Scenes.Register(); registered = true; }
        Runtime.LogHandler = s => { lock (Log) Log.Add(s); };
        if (!sameFolder)
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(root, "data"), Path.Combine(dir, "data"));
            Directory.SetCurrentDirectory(dir);
        }
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server == null ? null : "http://127.0.0.1:" + server.webPort + "/mm/");
        SceneManager.LoadScene(scene);
        Frames(3);
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    public static void Frames(int n, float dt = 0.02f)
    {
        for (int i = 0; i < n; i++) Runtime.Step(dt);
    }

    /// <summary>Runs frames (letting real time pass for sockets and web requests) until the condition holds.</summary>
    public static bool Until(Func<bool> condition, float seconds = 5)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            if (condition()) return true;
            Runtime.Step(0.02f);
            Thread.Sleep(5);
        }
        return condition();
    }

    /// <summary>Runs player commands; a `wait` runs that many seconds of frames. Returns what they printed.</summary>
    public static string Run(params string[] lines)
    {
        var commands = new Commands { Out = new StringWriter() };
        foreach (var line in lines)
        {
            float wait = commands.Run(line);
            Frames((int)Math.Ceiling(wait / 0.02f) + 1);
        }
        return commands.Out.ToString();
    }

    public static string Show(string path = "") { return Run("show " + path); }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>The server stand-in on free ports, with its www replies; Start points the game's web service at it, and UseMasterServer points the master server at it.</summary>
    public static ServerStandIn Server()
    {
        if (server != null) return server;
        server = new ServerStandIn(FreePort(), FreePort(), FreePort(), Path.Combine(root, "stubs", "Server", "www"));
        server.Log += s => { lock (ServerLog) ServerLog.Add(s); };
        server.Start();
        return server;
    }

    /// <summary>Points the live NetworkController at the server stand-in's master server.</summary>
    public static void UseMasterServer()
    {
        NetworkController.current.masterServerPort = Server().masterPort;
    }

    public static bool ServerSaw(string text) { lock (ServerLog) return ServerLog.Any(l => l.Contains(text)); }
}
