using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Example;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Assets.BoxHelper;

// The engine is one world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from an empty world and no saved preferences, with the settings fetch failing
/// at once, and builds the game the way the start program does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static readonly string Prefs = Path.Combine(Path.GetTempPath(), $"playerprefs-{Environment.ProcessId}.json");
    static readonly TextWriter Standard = Console.Out;
    readonly StringBuilder output = new StringBuilder();
    TcpListener server;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Prefs);
        File.Delete(Prefs);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
        Host.Reset();
        FirebaseAnalytics.Clear();
        Console.SetOut(TextWriter.Synchronized(new StringWriter(output)));
    }

    public void Dispose()
    {
        Console.SetOut(Standard);
        server?.Stop();
    }

    protected string Output
    {
        get { lock (Console.Out) return output.ToString(); }
    }

    protected static GameManager Game => GameManager.Instance;

    /// <summary>A restart of the program: the world is emptied, the saved preferences stay.</summary>
    protected static void Launch()
    {
        Host.Reset();
        Shell.Launch();
    }

    protected static void Play()
    {
        Launch();
        Do("play");
    }

    protected static string Do(string command) => Shell.Execute(command);

    /// <summary>Drops a box of the given type on a cell, through the drag.</summary>
    protected static void Place(int row, int column, BoxType type)
    {
        Game.CurrentBox.CurrentBoxType = type;
        Assert.Null(Do($"drop {row} {column}"));
    }

    protected static string Cell(int row, int column) => Picture(Game.Board.transform.Cast<Transform>().ElementAt(row * 4 + column).GetComponentInChildren<Box>());

    protected static Box Pending => Game.BoxFactory.GetComponentInChildren<Box>();

    protected static string Picture(Component c) => Shell.Picture(c);

    protected static void WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++) Thread.Sleep(10);
    }

    /// <summary>Serves the body to every request through a proxy on this machine.</summary>
    protected void Serve(string body)
    {
        server?.Stop();
        server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}");
        var listener = server;
        Task.Run(async () =>
        {
            while (true)
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                await stream.ReadAsync(new byte[8192]);
                var content = Encoding.UTF8.GetBytes(body);
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n"));
                await stream.WriteAsync(content);
            }
        });
    }
}
