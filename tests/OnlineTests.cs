/*
 * Covers online play. One test runs this in-process game as host against a second copy started as
 * a child process on a loopback port. Another feeds a hand-built spawn message from a bare socket
 * and replays the captured command on a host. The rest score points directly in an online-flagged
 * match scene. Boot here also resets the engine and deletes all PlayerPrefs, so each test starts
 * from zero coins whatever ran before. Together advances both sides in 0.25 s steps. NETWORK_PORT
 * reaches the child through its start environment and this process through the environment
 * variable, which is set before booting and cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.Networking;
using Xunit;
using Debug = UnityEngine.Debug;

[Collection("engine")]
public class OnlineTests
{
    static string Boot(bool paced)
    {
        string prefs = Path.GetTempFileName();
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Debug.ClearLines();
        Debug.Echo = false;
        Host.Paced = paced;
        Host.Boot(prefs);
        Engine.Run(3);
        return prefs;
    }

    static int FreePort()
    {
        // Port 0 lets the operating system choose a free port. The listener is stopped again so
        // the game can bind the same port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// A second copy of the example, fed lines on its standard input.
    sealed class Copy : IDisposable
    {
        readonly Process process;
        public readonly List<string> Output = new List<string>();
        public readonly string Prefs = Path.GetTempFileName();

        public Copy(int port)
        {
            // The child runs the assembly that holds Host, with its own prefs file, so it never
            // shares saved state with this process.
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(typeof(Host).Assembly.Location);
            info.ArgumentList.Add(Prefs);
            info.Environment["NETWORK_PORT"] = port.ToString();
            process = Process.Start(info);
            // Output lines arrive on another thread, so every read and write of Output holds its
            // lock. A null Data marks the end of the stream and is skipped.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public void Send(params string[] lines)
        {
            try
            {
                foreach (string line in lines) process.StandardInput.WriteLine(line);
                process.StandardInput.Flush();
            }
            catch (IOException) { }  // it has quit
        }

        public bool Printed(string text) { lock (Output) return Output.Any(l => l.Contains(text)); }

        public void Dispose()
        {
            // Kill only when the child is still running, then delete its prefs file.
            if (!process.HasExited) process.Kill();
            process.Dispose();
            File.Delete(Prefs);
        }
    }

    /// Runs this copy and the other side together until the condition holds.
    static void Together(Copy other, Func<bool> until, float seconds)
    {
        // Each step tells the child to wait 0.25 s while this engine runs 0.25 s, keeping the two
        // clocks close. A 30 s limit allows at most 120 steps. The condition is checked once more
        // afterwards so the assert reports the final state.
        for (float t = 0; t < seconds && !until(); t += 0.25f)
        {
            other.Send("wait 0.25");
            Engine.Run(0.25f);
        }
        Assert.True(until(), "timed out");
    }

    // The other side leaving pays the one who stays only once the stake was taken at the first point;
    // before it, nothing is paid and the one who stays leaves through the pause menu.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TwoCopiesPlayOverLoopbackAndTheOneWhoStaysIsPaid(bool pointScored)
    {
        int port = FreePort();
        Environment.SetEnvironmentVariable("NETWORK_PORT", port.ToString());
        string prefs = Boot(true);
        GameManager gm = GameManager.instance;
        // Coins and the stake are captured before the match. For example, with 1000 coins and a
        // stake of 100, the balance is 900 after the first point and 1100 once the client leaves.
        long coins = gm.coins, stake = gm.amount(gm.kindOnline);
        Host.Execute("tap EnterAOnlineMatch");
        Host.Execute("tap LoadScene 4");
        Engine.Run(0.5f);
        Host.Execute("tap StartHost");
        using var client = new Copy(port);
        // The child's first "wait 3" lets it get through its own boot before it taps into the
        // lobby, and it connects as client to the port this side hosts.
        client.Send("wait 3", "tap EnterAOnlineMatch", "tap LoadScene 4", "wait 0.5", "tap StartClient");
        Together(client, () => Engine.ActiveScene == 2 && client.Printed("Connected to the host"), 30);

        Host.Execute("tap AcceptMultiplayer");
        client.Send("tap AcceptMultiplayer");
        SceneControllerOffline sc = SceneControllerOffline.instance;
        // The wait ends once the remote racket has a NetworkIdentity and a point is prepared. Only
        // the host's own racket holds authority, and whoIAm 1 marks the host.
        Together(client, () => sc.cpu != null && sc.cpu.GetComponent<NetworkIdentity>() != null && sc.didPrepareNewPoint, 15);
        Assert.Equal(1, gm.whoIAm);
        Assert.True(sc.racket.GetComponent<NetworkIdentity>().hasAuthority);
        Assert.False(sc.cpu.GetComponent<NetworkIdentity>().hasAuthority);

        if (pointScored)
        {
            // The host serves with a swipe; the ball flies on the client (RpcSentAtServe) and the
            // point lands on both sides.
            Host.Execute("touch 960 100");
            client.Send("wait 0.8");
            Engine.Run(0.3f);
            Host.Execute("swipe 960 100 960 700 0.3");
            Host.Execute("release");
            Together(client, () => sc.p1Score + sc.cpuScore == 1, 20);
            Assert.Equal(coins - stake, gm.coins);
            // Before quitting, the client's "show" prints its score fields, which must match the
            // host's. The host waits for its "Client left" log line.
            client.Send("wait 1", "show", "quit");
            Together(client, () => Debug.Lines.Any(l => l.StartsWith("Client left")), 15);
            Assert.True(client.Printed("[sound] hit"));
            Assert.True(client.Printed("P1Score: \"" + sc.p1Score + "\"") && client.Printed("CpuScore: \"" + sc.cpuScore + "\""));
            Engine.Run(1);
            // After a point has been scored, the client leaving pays the host twice the stake on
            // top of the reduced balance.
            Assert.Equal(coins - stake + 2 * stake, gm.coins);
        }
        else
        {
            client.Send("quit");
            Together(client, () => Debug.Lines.Any(l => l.StartsWith("Client left")), 15);
            Engine.Run(1);
            Assert.Equal(coins, gm.coins);
            // With no point scored the host stays in the match, so it leaves through the pause
            // menu. GoesToMenu 0 and then 1 end in scene 1.
            Host.Execute("tap PauseGame");
            Host.Execute("tap GoesToMenu 0");
            Host.Execute("tap GoesToMenu 1");
        }
        Assert.Equal(0, Debug.ErrorCount);
        Engine.Run(3);
        // Three more seconds let the server shut down. The host ends in scene 2 if a point was
        // played and in scene 1 if it left through the menu.
        Assert.False(NetworkServer.active);
        Assert.Equal(pointScored ? 2 : 1, Engine.ActiveScene);
        Assert.Equal(pointScored ? coins + stake : coins, gm.coins);
        // Clearing the variable keeps later tests in the collection from using this port.
        Environment.SetEnvironmentVariable("NETWORK_PORT", null);
        File.Delete(prefs);
    }

    [Fact]
    public void WhatCallCmdSentReturnWritesIsReadBackByItsInvoker()
    {
        File.Delete(Boot(false));
        Host.Execute("tap EnterANormalMatch");
        Engine.LoadScene(2);
        Engine.Run(0.2f);
        GameObject player = Engine.MakePrefab(new GameObject("Player") { tag = "Player" });
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<CommandControllerCenter>();
        var manager = new GameObject("Network").AddComponent<NetworkManager>();
        manager.playerPrefab = player;
        manager.networkAddress = "127.0.0.1";

        // This copy is a client of a bare socket that spawns its player, then catches its command.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        manager.networkPort = ((IPEndPoint)server.LocalEndpoint).Port;
        manager.StartClient();
        // Up to 500 frames of 0.02 s, each followed by a 10 ms sleep, give the client about five
        // wall-clock seconds to connect.
        for (int i = 0; i < 500 && !server.Pending(); i++) { Engine.Frame(0.02f); System.Threading.Thread.Sleep(10); }
        using Socket peer = server.AcceptSocket();
        // The spawn message writes net id 7, two "Player" strings, zero position, identity
        // rotation, two true flags and an empty byte payload.
        var spawn = new NetworkWriter();
        spawn.StartMessage(MsgType.Spawn);
        spawn.Write(new NetworkInstanceId(7));
        spawn.Write("Player");
        spawn.Write("Player");
        spawn.Write(Vector3.zero);
        spawn.Write(Quaternion.identity);
        spawn.Write(true);
        spawn.Write(true);
        spawn.WriteBytesAndSize(new byte[0]);
        spawn.FinishMessage();
        peer.Send(spawn.ToArray());
        CommandControllerCenter mine = null;
        // Waits, again up to 500 frames, until the spawned script reports isLocalPlayer, since
        // only a local player's command is sent.
        for (int i = 0; i < 500 && mine == null; i++)
        {
            System.Threading.Thread.Sleep(10);
            Engine.Frame(0.02f);
            mine = Engine.Scripts<CommandControllerCenter>().FirstOrDefault(c => c.isLocalPlayer);
        }

        Vector3 target = new Vector3(0.2f, 0.8f, -1.1f), kick = new Vector3(0.5f, 0, 0), pos = new Vector3(0.1f, 0.9f, 1.3f);
        mine.CallCmdSentReturn(target, 0.8f, kick, 2, pos, true, 0.3f);
        var bytes = new byte[512];
        // One Receive reads at most 512 bytes, and the array is trimmed to the count actually read
        // so its length can be checked against the message.
        Array.Resize(ref bytes, peer.Receive(bytes));
        manager.StopClient();
        server.Stop();

        // Starting a host on a fresh port creates a server-side copy of the script to invoke the
        // command on. It also gives the scene controller a ball from the GameManager prefab for
        // the handler to move.
        manager.networkPort = FreePort();
        manager.StartHost();
        SceneControllerOffline sc = SceneControllerOffline.instance;
        sc.ball = UnityEngine.Object.Instantiate(GameManager.instance.ball);
        var reader = new NetworkReader(bytes);
        // The header is a UInt16 length and an Int16 type, four bytes that the length does not
        // count. A command hash and net id 7 follow.
        Assert.Equal(bytes.Length - 4, reader.ReadUInt16());
        Assert.Equal(MsgType.Command, reader.ReadInt16());
        Assert.Equal(-1224028764, (int)reader.ReadPackedUInt32());
        Assert.Equal(7u, reader.ReadNetworkId().Value);
        // The private static invoker is called through reflection with the server-side instance
        // and the reader positioned at the arguments.
        typeof(CommandControllerCenter).GetMethod("InvokeCmdCmdSentReturn", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { Engine.Scripts<CommandControllerCenter>().First(c => c.isServer), reader });
        manager.StopHost();

        var rb = sc.ball.GetComponent<MyRigidBody>();
        // Position reaching the end shows the handler read exactly the bytes the caller wrote.
        Assert.Equal(bytes.Length, reader.Position);
        Assert.Equal(target, sc.target);
        Assert.Equal(pos, sc.ball.transform.position);
        Assert.True(rb.spin);
        // With the numbers sent, vAdded is -(0.5, 0, 0) / 0.8 * 2 = (-1.25, 0, 0) and g rises by
        // 0.3 / 0.8 * 2 = 0.75.
        Assert.Equal(-kick / 0.8f * 2, rb.vAdded);
        Assert.Equal(sc.g + 0.3f / 0.8f * 2, rb.g, 4);
        Assert.False(sc.cpuTurn);
    }

    static SceneControllerOffline OnlineMatch(int whoIAm)
    {
        File.Delete(Boot(false));
        Host.Execute("tap EnterANormalMatch");
        Engine.LoadScene(2);
        Engine.Run(0.2f);
        // whoIAm and online are set after the match scene has loaded, so its setup runs first and
        // the scoring code sees the online flags.
        GameManager.instance.whoIAm = whoIAm;
        GameManager.instance.online = true;
        return SceneControllerOffline.instance;
    }

    // The side whose turn it is (cpuTurn: the side at +z) wins the point once the ball has bounced
    // on the other side; host (1) and client (2) score alike, and the winner of the point hears it.
    [Theory]
    [InlineData(1, true, true, 1, 0, "winP")]
    [InlineData(1, true, false, 0, 1, "wave")]
    [InlineData(1, false, true, 0, 1, "wave")]
    [InlineData(1, false, false, 1, 0, "winP")]
    [InlineData(2, true, true, 1, 0, "wave")]
    [InlineData(2, true, false, 0, 1, "winP")]
    [InlineData(2, false, true, 0, 1, "winP")]
    [InlineData(2, false, false, 1, 0, "wave")]
    public void PointDoneScoresTheRallyForEitherSide(int whoIAm, bool cpuTurn, bool bounced, int p1, int p2, string sound)
    {
        SceneControllerOffline sc = OnlineMatch(whoIAm);
        sc.cpuTurn = cpuTurn;
        sc.bounced = bounced;
        Debug.ClearLines();
        // The coroutine is started directly, with no rally, and 0.1 s lets it update the scores,
        // texts and sound. For example, cpuTurn and bounced both true give p1Score the point for
        // host and client alike, but the host hears "winP" and the client "wave".
        sc.StartCoroutine(sc.PointDoneCo());
        Engine.Run(0.1f);
        Assert.Equal((p1, p2), (sc.p1Score, sc.cpuScore));
        Assert.Equal(p1.ToString(), sc.p1Scoretxt.text);
        Assert.Equal(p2.ToString(), sc.cpuScoreTxt.text);
        Assert.Contains("[sound] " + sound, Debug.Lines);
    }

    // The point that wins the match ends it: with the rate prompt shown, no new rally starts.
    [Fact]
    public void TheMatchPointStartsNoNewRally()
    {
        SceneControllerOffline sc = OnlineMatch(1);
        new GameObject("Lobby").AddComponent<MultiplayerManager>().gameObject.AddComponent<CustomNetworkManager>();
        MatchTests.Until(() => sc.didPrepareNewPoint, 5);
        // With p1Score at 10, cpuTurn and bounced both true add the point to p1Score, making 11.
        // didPrepareNewPoint is reset so that a later true would reveal a new rally.
        sc.p1Score = 10; sc.cpuTurn = true; sc.bounced = true; sc.didPrepareNewPoint = false;
        sc.StartCoroutine(sc.PointDoneCo());
        // Eight seconds is well past the five allowed for the first point to be prepared.
        Engine.Run(8);
        Assert.True(sc.votePanel.activeSelf);
        Assert.False(sc.didPrepareNewPoint);
    }

    // The online scene starts before the local player's controller exists without failing.
    [Fact]
    public void TheOnlineSceneStartsBeforeItsController()
    {
        OnlineMatch(1);
        // No player controller exists when this component is added, and one frame of running must
        // log no error.
        new GameObject("Online").AddComponent<SceneControllerOnline>();
        Engine.Run(0.1f);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheStakeIsTakenOnceAtTheFirstPoint()
    {
        SceneControllerOffline sc = OnlineMatch(2);
        GameManager gm = GameManager.instance;
        gm.coins = 1000;
        long stake = gm.amount(gm.kindOnline);
        for (int point = 1; point <= 3; point++)
        {
            // The turn alternates over three points: false, true, false.
            sc.cpuTurn = point % 2 == 0;
            sc.StartCoroutine(sc.PointDoneCo());
            Engine.Run(0.1f);
            Assert.Equal(point, sc.p1Score + sc.cpuScore);
            Assert.Equal(1000 - stake, gm.coins);
        }
        // The stake must be positive, or the balance checks above would pass even with no
        // deduction.
        Assert.True(stake > 0);
    }
}
