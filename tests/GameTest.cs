using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example's scenes afresh, in a fresh data folder, on a free port, with the
/// log captured; it clicks and presses as a player would and reads what the player would see.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter console = Console.Out;
    readonly List<IDisposable> disposables = new List<IDisposable>();

    protected GameTest()
    {
        Host.Reset();
        Application.persistentDataPath = DataDir;
        NetworkManager.port = FreePort();
        DBManager.inv = DBManager.username = DBManager.email = DBManager.level = DBManager.exp = DBManager.coins = null;
        ProfileManager.updated = false;
        Data.myProfile = new ProfileData();
        Data.myLocker = new LockerInventory();
        Console.SetOut(Log);
    }

    public void Dispose()
    {
        Restart();
        Console.SetOut(console);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Quits, closes what the test opened and takes a new port, as before a second run of the program.</summary>
    protected void Restart()
    {
        Host.Quit();
        Host.Reset();
        foreach (IDisposable d in disposables) d.Dispose();
        disposables.Clear();
        NetworkManager.port = FreePort();
    }

    protected T Keep<T>(T disposable) where T : IDisposable { disposables.Add(disposable); return disposable; }

    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the game as the README's start command does; with no backend given, against a port where none runs.</summary>
    protected void StartMenu(string backendUrl = null)
    {
        Scenes.Register(backendUrl ?? "http://127.0.0.1:" + FreePort() + "/mafia/php/");
        SceneManager.LoadScene("MainMenu");
        Host.Frame();
    }

    protected static void Click(string path) => Assert.True(Screen.Click(path), "could not click " + path);
    protected static bool Shown(string path) => Screen.Find(path) != null;
    protected static string Text(string path) => Screen.Find(path).GetComponent<TMP_Text>().text;
    protected static T Get<T>(string path) => Screen.Find(path).GetComponent<T>();
    protected static void Key(KeyCode key) { Host.Press(key); Host.Frame(); }

    /// <summary>Runs frames until the condition holds; real time passes too, for sockets.</summary>
    protected static void RunUntil(Func<bool> condition, string what, int seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out waiting for " + what);
            Host.Frame();
            Thread.Sleep(1);
        }
    }

    protected static DiscordRPC.RichPresence Presence => UnityEngine.Object.FindObjectOfType<DiscordScript>().client.CurrentPresence;

    /// <summary>Hosts a lobby from the menu and starts the round; the host's player stands in the village.</summary>
    protected PlayerController HostAndStart()
    {
        Click("Canvas/MainMenu/Play");
        Click("Canvas/PlayPanel/LandingPage/Host");
        Host.Frame();
        Click("Canvas/Lobby/Start");
        RunUntil(() => UnityEngine.Object.FindObjectOfType<PlayerController>() != null, "the player");
        Host.Frame();
        return UnityEngine.Object.FindObjectOfType<PlayerController>();
    }
}
