using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameServer;
using UNet.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the game as a player does: the stand-in server runs in this process on a free loopback
/// port, the game starts through the host, and each frame waits until the network is quiet (every
/// request answered and every reply received), so a test sees the same order every run.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly Server Server = new Server();
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>Starts the server (after setup, if given) and the game, and runs to the login form.</summary>
    public Play(Action<Server> setup = null, bool toLogin = true)
    {
        if (setup != null) setup(Server);
        Server.Start(0);
        UNetClient.Reset();
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", Server.Port.ToString());
        GameHost.Start(DataPath);
        if (toLogin) Until(() => StandIn.Find(LoginForm) != null, "the login form");
    }

    public const string LoginForm = "Canvas/login_panel";

    public static GsGameData Data
    {
        get { return Singleton<GsGameData>.Instance; }
    }

    public const string Lobby = "Canvas/container/shouye_panel";

    /// <summary>Logs in through the login form and runs until the lobby shows the player's name.</summary>
    public Play Login(string user = "hero", string password = "123456")
    {
        Type(LoginForm + "/account", user);
        Type(LoginForm + "/password", password);
        Tap(LoginForm + "/btn_login");
        Until(() => !string.IsNullOrEmpty(Text(Lobby + "/shouyeContainer/top_panel/PlayerName")) && Quiet(), "the lobby");
        Frame();
        return this;
    }

    /// <summary>One frame, once the network is quiet.</summary>
    public void Frame()
    {
        WaitQuiet();
        StandIn.Frame();
    }

    /// <summary>Runs frames until the condition holds; fails after the given game seconds.</summary>
    public void Until(Func<bool> condition, string what, float seconds = 60)
    {
        for (int i = 0; i * StandIn.FrameTime < seconds; i++)
        {
            if (condition()) return;
            Frame();
        }
        Assert.Fail("Not reached: " + what + "\n" + StandIn.Screen() + string.Join("\n", StandIn.Errors));
    }

    /// <summary>Runs the given game seconds of frames.</summary>
    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += StandIn.FrameTime) Frame();
    }

    /// <summary>
    /// Taps an object once it shows and its scripts have started (one frame after it shows), then
    /// runs a frame so what the tap destroys or loads happens.
    /// </summary>
    public void Tap(string path)
    {
        if (StandIn.Find(path) == null)
        {
            Until(() => StandIn.Find(path) != null, path);
            Frame();
        }
        StandIn.Tap(path);
        Frame();
    }

    public void Type(string path, string text)
    {
        Until(() => StandIn.Find(path) != null, path);
        StandIn.Type(path, text);
        Frame();
    }

    /// <summary>The text of the active Text at the path, or null.</summary>
    public static string Text(string path)
    {
        GameObject go = StandIn.Find(path);
        return go == null ? null : go.GetComponent<Text>().text;
    }

    /// <summary>Whether the path names an active object.</summary>
    public static bool Active(string path)
    {
        return StandIn.Find(path) != null;
    }

    /// <summary>The server's state of a seeded account's player.</summary>
    public static Player Seeded(Server server, string user = "hero")
    {
        return server.World.FindAccount(user).player;
    }

    public Player Seeded(string user = "hero")
    {
        return Seeded(Server, user);
    }

    /// <summary>Whether any active text on the screen holds the given text.</summary>
    public static bool Shows(string text)
    {
        return StandIn.Screen().Contains(text);
    }

    bool Quiet()
    {
        return UNetClient.Connecting <= 0 && UNetClient.BytesSent == Server.BytesHandled && UNetClient.BytesReceived == Server.BytesWritten;
    }

    void WaitQuiet()
    {
        var watch = Stopwatch.StartNew();
        while (!Quiet())
        {
            if (watch.ElapsedMilliseconds > 10000) Assert.Fail("The network did not go quiet");
            Thread.Sleep(1);
        }
    }

    public void Dispose()
    {
        StandIn.Reset();
        UNetClient.Reset();
        Server.Stop();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
