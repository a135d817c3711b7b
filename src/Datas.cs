/*
 * Holds four ready flags shared by host and client. Two move both players from the lobby to the
 * match scene, and two start the match once both sides accept. The server's Update changes scene
 * once both join flags are set. Every copy starts the first point once both accept flags are set
 * and a scene controller exists. OnSerialize writes either all four flags or only the dirty ones,
 * and OnDeserialize reads them back with the same bits and order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// The online match's shared state, kept by the host and copied to the client by SyncVars (written in
// the form Unity's weaver gives a script, as CommandControllerCenter is).
public class Datas : NetworkBehaviour
{
    /// <summary>
    /// The latest Awake sets this, and the object survives scene loads, so it stays reachable in
    /// the match.
    /// </summary>
    public static Datas instance;

    [SyncVar] public bool ServerReady;
    [SyncVar] public bool ClientReady;
    [SyncVar] public bool matchreadyserver;
    [SyncVar] public bool matchreadyclient;

    /// <summary>
    /// Per-copy guards so that the scene change and the match start each happen only once for this
    /// object.
    /// </summary>
    bool sceneChanged, matchStarted;

    void Awake()
    {
        instance = this;
        gameObject.tag = "unet";
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Both players joined: the host takes every copy from the lobby to the match.
        if (isServer && NetworkServer.active && ServerReady && ClientReady && !sceneChanged)
        {
            sceneChanged = true;
            NetworkManager.singleton.ServerChangeScene(2);
        }
        // The match accepted on both sides: each copy finds its racket and starts the first point.
        if (matchreadyserver && matchreadyclient && !matchStarted && SceneControllerOffline.instance != null)
        {
            matchStarted = true;
            StartCoroutine(StartMatchCo());
        }
    }

    IEnumerator StartMatchCo()
    {
        // The racket is found first, and the first point is flagged 0.3 s later.
        SceneControllerOffline.instance.FindMyRacket();
        yield return new WaitForSeconds(0.3f);
        SceneControllerOffline.instance.newPoint = true;
    }

    void UNetVersion() { }

    public bool NetworkServerReady
    {
        get { return ServerReady; }
        // ServerReady uses bit 1, ClientReady 2, matchreadyserver 4 and matchreadyclient 8.
        // OnSerialize and OnDeserialize test these same bits.
        set { SetSyncVar(value, ref ServerReady, 1u); }
    }

    public bool NetworkClientReady
    {
        get { return ClientReady; }
        set { SetSyncVar(value, ref ClientReady, 2u); }
    }

    public bool Networkmatchreadyserver
    {
        get { return matchreadyserver; }
        set { SetSyncVar(value, ref matchreadyserver, 4u); }
    }

    public bool Networkmatchreadyclient
    {
        get { return matchreadyclient; }
        set { SetSyncVar(value, ref matchreadyclient, 8u); }
    }

    static Datas()
    {
        NetworkCRC.RegisterBehaviour("Datas", 0);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(ServerReady);
            writer.Write(ClientReady);
            writer.Write(matchreadyserver);
            writer.Write(matchreadyclient);
            return true;
        }
        // If only ClientReady changed, the packed mask 2 is written followed by one bool. The
        // return value reports whether any bit was dirty.
        writer.WritePackedUInt32(syncVarDirtyBits);
        if ((syncVarDirtyBits & 1u) != 0u) writer.Write(ServerReady);
        if ((syncVarDirtyBits & 2u) != 0u) writer.Write(ClientReady);
        if ((syncVarDirtyBits & 4u) != 0u) writer.Write(matchreadyserver);
        if ((syncVarDirtyBits & 8u) != 0u) writer.Write(matchreadyclient);
        return syncVarDirtyBits != 0u;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        // The initial state carries all four flags with no mask, in the same order as the forceAll
        // branch writes them.
        if (initialState)
        {
            ServerReady = reader.ReadBoolean();
            ClientReady = reader.ReadBoolean();
            matchreadyserver = reader.ReadBoolean();
            matchreadyclient = reader.ReadBoolean();
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0) ServerReady = reader.ReadBoolean();
        if ((num & 2) != 0) ClientReady = reader.ReadBoolean();
        if ((num & 4) != 0) matchreadyserver = reader.ReadBoolean();
        if ((num & 8) != 0) matchreadyclient = reader.ReadBoolean();
    }
}
