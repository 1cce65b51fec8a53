// Stand-in for the game's web service, master server and game server, all on loopback (console program).
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        int webPort = 8080, gamePort = 7777, masterPort = 1306;
        string www = "stubs/Server/www";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--web-port": webPort = int.Parse(args[i + 1]); break;
                case "--game-port": gamePort = int.Parse(args[i + 1]); break;
                case "--master-port": masterPort = int.Parse(args[i + 1]); break;
                case "--www": www = args[i + 1]; break;
                default: Console.WriteLine("unknown option " + args[i]); return;
            }
        }

        ServerStandIn server = new ServerStandIn(webPort, gamePort, masterPort, www);
        server.Log += line => { Console.WriteLine(line); Console.Out.Flush(); };
        server.Start();

        string input;
        while ((input = Console.ReadLine()) != null)
        {
            input = input.Trim();
            if (input == "quit")
                break;
            if (input.StartsWith("send "))
            {
                string file = input.Substring(5).Trim();
                if (!File.Exists(file))
                {
                    Console.WriteLine("no such file: " + file);
                    continue;
                }
                foreach (string line in File.ReadAllLines(file))
                    if (line.Trim().Length > 0)
                        server.SendLine(line.Trim());
            }
            else if (input.Length > 0)
                server.SendLine(input);
        }
        server.Stop();
    }
}
