// Stand-in for the game's server: runs GameServer on loopback until the process is killed.
using System;
using System.Threading;

static class Program
{
    static void Main()
    {
        string value = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        int port = string.IsNullOrEmpty(value) ? 8090 : int.Parse(value);

        GameServer server = new GameServer(port);
        server.Start();
        Console.WriteLine("Listening on http://127.0.0.1:" + port + "/api/");

        Thread.Sleep(Timeout.Infinite);
    }
}
