// Base of the tests: a fresh engine, prefs file and static tables per test, the start's commands, and the printed output.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FairyGUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "tuoluo-test-" + Guid.NewGuid() + ".json");
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected UnityPlayer player;
    protected string updateUrl = "http://127.0.0.1:9/closed";
    UpdateServer server;
    string releasesFile;

    protected GameTest()
    {
        Reset();
        PlayerPrefs.Open(prefsFile);
        Fancy.Mob.FancyMob.rewardedVideoReady = true;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Engine.Shutdown();
        server?.Stop();
        Console.SetOut(console);
        File.Delete(prefsFile);
        if (releasesFile != null)
        {
            File.Delete(releasesFile);
        }
    }

    /// <summary>The replacement update server on a free port, holding one release of the game.</summary>
    protected void Serve(string versionName)
    {
        releasesFile = Path.GetTempFileName();
        File.WriteAllText(releasesFile, "[{\"versionCode\": \"2\", \"versionName\": \"" + versionName + "\", \"packageName\": \"com.example.tuoluo\", \"os\": 1, " +
            "\"content\": \"New in " + versionName + "\", \"status\": 1, \"appUrl\": \"https://store.example/tuoluo\"}]");
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new UpdateServer(port, releasesFile);
        server.Start();
        updateUrl = "http://127.0.0.1:" + port + "/api/app/AppInfo";
    }

    static void Reset()
    {
        Engine.Shutdown();
        UnityEngine.Random.InitState(7);
        DataManager.LeveLBases_cfg.Clear();
        DataManager.PlayerAttactBases_cfg.Clear();
        DataManager.PlayerBloodBases_cfg.Clear();
        DataManager.SkinBase_cfg.Clear();
        DataManager.SceneBase_cfg.Clear();
        DataManager.Gyroscope_cfg.Clear();
    }

    protected string Output => output.ToString();

    /// <summary>Starts the game as the start does and runs it into the main menu.</summary>
    protected void Launch()
    {
        player = new UnityPlayer(prefsFile, updateUrl);
        Run("wait 3");
    }

    /// <summary>The game closed and started again on the same prefs.</summary>
    protected void Restart()
    {
        Reset();
        Launch();
    }

    /// <summary>The main menu with its first-time guide closed.</summary>
    protected void Menu()
    {
        Launch();
        Run("tap");
    }

    /// <summary>A battle at the HUD, first-time battle guides already seen.</summary>
    protected void Battle()
    {
        Menu();
        StartBattle();
    }

    /// <summary>From the menu to the battle HUD, first-time battle guides already seen.</summary>
    protected void StartBattle()
    {
        PlayerPrefs.SetInt(GuideEvents.Fire_Joy_guide, 1);
        PlayerPrefs.SetInt(GuideEvents.Fire_PuGong_guide, 1);
        Run("click btn_start", "wait 2.2");
    }

    /// <summary>From the menu, a battle won by a ring-out and back in the rebuilt menu.</summary>
    protected void WinABattle()
    {
        StartBattle();
        Boss.transform.position = new Vector3(0, -16, 0);
        Run("wait 3", "click btn_back", "wait 1.2");
    }

    protected void Run(params string[] commands)
    {
        foreach (string c in commands)
        {
            player.Command(c);
        }
    }

    protected static GObject UI(string name) => UnityPlayer.Find(name);
    protected static bool Shown(string panel) => UI(panel) is Window;
    protected static int Masks => GameManager.Instance.currentUiManager.PanelMasks.Count;
    protected static GameObject Player => PlayerManager.Instance.Player;
    protected static GameObject Boss => PlayerManager.Instance.Boss;
    protected static int Gold => int.Parse(PlayerPrefs.GetString(DataEvents.Data_Total_Gold));
    protected static int Level => PlayerPrefs.GetInt(DataEvents.Data_game_level);

    /// <summary>The player and the boss (or chest) part for a frame, then come into contact at these speeds.</summary>
    protected void Collide(float playerSpeed, float bossSpeed)
    {
        Player.transform.position = Boss.transform.position - new Vector3(0, 0, 3);
        Run("wait 0.03");
        Vector3 target = Boss.transform.position;
        Player.transform.position = new Vector3(target.x, 0, target.z - 0.15f);
        Player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, playerSpeed);
        Boss.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -bossSpeed);
        Run("wait 0.1");
    }

    protected static int Count(string text, string part) => text.Split(part).Length - 1;

    protected static GObject[] OnRoot(string name) =>
        Enumerable.Range(0, GRoot.inst.numChildren).Select(GRoot.inst.GetChildAt).Where(o => o.name == name).ToArray();
}
