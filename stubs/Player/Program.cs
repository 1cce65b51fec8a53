// Stand-in for the engine's player: builds the scenes from their C# definitions, runs the frame loop and takes typed commands (README lists them).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "menu");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        var commands = new Commands();
        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // The frame time given to each step is capped at 0.1 s, while Unity by default caps
            // Time.deltaTime at a third of a second.
            Runtime.Step((float)Math.Min(now - last, 0.1));
            last = now;
            if (Runtime.QuitRequested) break;
            while (Time.time >= waitUntil && lines.TryTake(out var line))
            {
                float wait = commands.Run(line);
                if (commands.quit) break;
                waitUntil = Time.time + wait;
            }
            if (commands.quit) break;
            Thread.Sleep(15);
        }
        Runtime.Shutdown();
        return 0;
    }
}
