/*
 * Builds the online lobby. It sets up a kept object holding the multiplayer manager and the
 * network manager, a networked Datas object, and a canvas whose two buttons host or join.
 * GameManager's rackets serve twice: as the player prefab's racket prefabs and as the manager's
 * registered spawn prefabs.
 */
using System;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.Networking;
using static Scene;

/// Scene 4: the online lobby. Its StartHost and StartClient buttons are the network HUD's; the
/// address is the loopback one and the port 7777, or NETWORK_PORT when that is set.
public static class LobbyScene
{
    static GameObject playerPrefab;

    public static void Build()
    {
        GameObject keeper = Obj("MultiplayerManager");
        keeper.AddComponent<MultiplayerManager>();
        var manager = keeper.AddComponent<CustomNetworkManager>();
        manager.networkAddress = "127.0.0.1";
        // A missing or non-numeric NETWORK_PORT fails TryParse and leaves the manager's own port
        // unchanged.
        if (int.TryParse(Environment.GetEnvironmentVariable("NETWORK_PORT"), out int port)) manager.networkPort = port;

        GameObject datas = Obj("Datas");
        datas.AddComponent<NetworkIdentity>();
        datas.AddComponent<Datas>();

        GameObject[] rackets = GameManager.instance.rackets;
        // playerPrefab is static, so a later build of the lobby reuses the prefab made the first
        // time.
        if (playerPrefab == null)
        {
            playerPrefab = Engine.MakePrefab(new GameObject("Player") { tag = "Player" });
            playerPrefab.AddComponent<NetworkIdentity>();
            playerPrefab.AddComponent<CommandControllerCenter>().racketPrefabs = rackets;
        }
        manager.playerPrefab = playerPrefab;
        manager.spawnPrefabs.AddRange(rackets);

        Transform canvas = UI("Canvas", null).transform;
        Text("Title", canvas, "Online match: " + GameManager.instance.amount(GameManager.instance.kindOnline) + " coins");
        Button("StartHost", canvas, () => manager.StartHost());
        Button("StartClient", canvas, () => manager.StartClient());
    }
}
