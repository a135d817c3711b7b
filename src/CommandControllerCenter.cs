/*
 * Relays a racket-and-ball rally between host and client over Unity's UNet networking. A shot made
 * on the client goes to the server as a Command: its CallCmd method runs it in place on the host
 * or writes the arguments into a NetworkWriter message. The server-side Cmd handler then writes
 * the ball's start position, target, flight time, gravity, spin and turn flags into
 * SceneControllerOffline.instance and its MyRigidBody. The Rpc handlers apply the same state on a
 * remote client and return early on the host. Update runs a one-time readiness handshake, and the
 * static constructor registers each message id with its Invoke handler.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CommandControllerCenter : NetworkBehaviour
{
    /// <summary>
    /// Racket prefabs chosen by index: CmdSpawnRacketWithAuthority checks its index against this
    /// array, while CmdSpawnRackets uses entries 0 and 1.
    /// </summary>
    public GameObject[] racketPrefabs;

    /// <summary>
    /// Set after the client has sent CmdJoined and CmdSetMatchAttibute from Update, so they go out
    /// only once even while Datas.instance.ClientReady is still false.
    /// </summary>
    bool up;
    void Start()
    {
        // Keeps this networked object through scene loads, so the command and RPC channel is still
        // there after the scene changes.
        DontDestroyOnLoad(this);
    }

    [ClientRpc]
    public void RpcPointDone()
    {
        // Returns on the host, so only a remote client runs this; the server side runs the same
        // two steps in CmdPointDone.
        if (isServer)
            return;

        // collided is set before PointDoneCo starts, in the same order as CmdPointDone, so both
        // peers start the coroutine from the same flag state.
        SceneControllerOffline.instance.collided = true;
        StartCoroutine(SceneControllerOffline.instance.PointDoneCo());
    }

    [Command]
    public void CmdPointDone()
    {
        SceneControllerOffline.instance.collided = true;
        StartCoroutine(SceneControllerOffline.instance.PointDoneCo());
    }

    [Command]
    public void CmdClientReady()
    {
        // Runs on the server and only raises the flag; nothing in this class reads it back.
        Datas.instance.Networkmatchreadyclient = true;
    }

    [Command]
    public void CmdJoined()
    {
        // Reached through CallCmdJoined, which Update sends once from a client whose ClientScene
        // is ready.
        Datas.instance.NetworkClientReady = true;
    }

    [ClientRpc]
    public void RpcSentAtServe(Vector3 target2, float time2, float time, Vector3 target, Vector3 pos)
    {
        if (isServer)
            return;

        // Mirrors CmdSentAtServe on a remote client. The ball is moved to pos, and its start
        // velocity comes from BallisticVelocityBasedOnTime(target2, time2). target and time are
        // stored separately in target and timeTravel, and time2 is stored in
        // timeTravelAtServeFirstStage.
        SceneControllerOffline.instance.target = target;
        // A return can leave g set to the scene's g plus a lift term (see CmdSentReturn), so a
        // serve puts the base g back before the velocity is computed.
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().g = SceneControllerOffline.instance.g;
        SceneControllerOffline.instance.ball.transform.position = pos;

        Vector3 v3d = SceneControllerOffline.instance.BallisticVelocityBasedOnTime(target2, time2);
        SceneControllerOffline.instance.timeTravelAtServeFirstStage = time2;
        SceneControllerOffline.instance.timeTravel = time;
        SceneControllerOffline.instance.serving = true;

        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().stop = false;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average = v3d;

        // Serves never curve: spin is cleared even if the last return had set it.
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().spin = false;

        SceneControllerOffline.instance.nrServe++;
        // This sets cpuTurn to true, while CmdSentAtServe sets it to false, so for the same serve
        // the two peers hold opposite values.
        SceneControllerOffline.instance.cpuTurn = true;
        SceneControllerOffline.instance.isServe = true;
        // These stage, bounce and serve flags match CmdSentAtServe exactly, so both peers enter
        // the same serve state.
        SceneControllerOffline.instance.firstStage = false;
        SceneControllerOffline.instance.secondStage = true;
        SceneControllerOffline.instance.bounced = false;
        AudioManager.instance.PlayHit1();
    }

    [Command]
    public void CmdSentAtServe(Vector3 target2, float time2, float time, Vector3 target, Vector3 pos)
    {
        // Server-side serve handler: it sets the same fields as RpcSentAtServe, in a different
        // order, with cpuTurn set to false instead of true.
        SceneControllerOffline.instance.target = target;
        SceneControllerOffline.instance.ball.transform.position = pos;
        // Resets g to the scene's base value, removing any lift term left by an earlier return.
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().g = SceneControllerOffline.instance.g;

        Vector3 v3d = SceneControllerOffline.instance.BallisticVelocityBasedOnTime(target2, time2);
        SceneControllerOffline.instance.timeTravelAtServeFirstStage = time2;
        SceneControllerOffline.instance.timeTravel = time;

        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().stop = false;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average = v3d;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().spin = false;

        // nrServe is increased here and in RpcSentAtServe, so each peer counts every serve once.
        SceneControllerOffline.instance.nrServe++;
        SceneControllerOffline.instance.cpuTurn = false;
        SceneControllerOffline.instance.firstStage = false;
        SceneControllerOffline.instance.secondStage = true;
        SceneControllerOffline.instance.bounced = false;
        SceneControllerOffline.instance.serving = true;
        SceneControllerOffline.instance.isServe = true;
        AudioManager.instance.PlayHit1();
    }

    [Command]
    public void CmdSentReturn(Vector3 target, float time, Vector3 kick, int t, Vector3 pos, bool isSpin, float lift)
    {
        // Server-side handler for a return shot. It sets the target, puts the ball back to base
        // gravity at pos, and gets its start velocity from BallisticVelocityBasedOnTime. It then
        // adds the side kick and the lift on top of that velocity.
        SceneControllerOffline.instance.target = target;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().g = SceneControllerOffline.instance.g;
        SceneControllerOffline.instance.ball.transform.position = pos;

        Vector3 v3d = SceneControllerOffline.instance.BallisticVelocityBasedOnTime(target, time);

        // Unless the target lies in the band |x| <= 0.4 with z >= -1, camera2 looks at the target,
        // with z clamped to no less than -1. Example: a target of (0.2, 0, -1.5) is outside the
        // band because z < -1, so lookAt becomes (0.2, 0, -1). A target of (0.6, 0, 0.5) is used
        // as it is.
        if (!(target.x >= -0.4f && target.x <= 0.4f && target.z >= -1f))
        {
            SceneControllerOffline.instance.camera2.GetComponent<SmoothCamera>().lookAt = target;

            if (SceneControllerOffline.instance.camera2.GetComponent<SmoothCamera>().lookAt.z <= -1f)
            {
                SceneControllerOffline.instance.camera2.GetComponent<SmoothCamera>().lookAt.z = -1f;
            }
        }

        // spin must be set from isSpin here because the serve handlers always clear it.
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().spin = isSpin;


        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().stop = false;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average = v3d;

        // t sets the sign of the kick: 1 adds it and any other value subtracts it. vAdded is
        // 2*kick/time; with spin, the kick is also added to the start velocity. Example: kick
        // (0.3, 0, 0) and time 0.6 give vAdded (1, 0, 0), and with t = 2 they give (-1, 0, 0).
        if (t == 1)
        {
            SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().vAdded = (kick / time) * 2;

            if (isSpin)
                SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average += kick;
        }
        else
        {
            SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().vAdded = (-kick / time) * 2;
            if (isSpin)
                SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average -= kick;
        }

        // This overwrites the g set at the top with the scene's g plus 2*lift/time, and adds lift
        // to the vertical start velocity. Example: lift 0.5 and time 1 give g + 1 and v3Average.y
        // + 0.5. A time of 0 would divide by zero here and in the kick terms.
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().g = SceneControllerOffline.instance.g + ((lift / time) * 2);
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average.y += lift;

        // This sets cpuTurn to false, while RpcSentReturn sets it to true, so the two peers hold
        // opposite values after each return.
        SceneControllerOffline.instance.cpuTurn = false;
        SceneControllerOffline.instance.bounced = false;
        // The server plays PlayHit2 for a return, while RpcSentReturn plays PlayHit1.
        AudioManager.instance.PlayHit2();
        // Clears serving, which both serve handlers set to true.
        SceneControllerOffline.instance.serving = false;
    }

    [ClientRpc]
    public void RpcSentReturn(Vector3 target, float time, Vector3 kick, int t, Vector3 pos, bool isSpin, float lift)
    {
        // Returns on the host, which already applied this shot in CmdSentReturn.
        if (isServer)
            return;

        SceneControllerOffline.instance.target = target;
        SceneControllerOffline.instance.ball.transform.position = pos;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().g = SceneControllerOffline.instance.g;

        Vector3 v3d = SceneControllerOffline.instance.BallisticVelocityBasedOnTime(target, time);

        // This mirrors the band test in CmdSentReturn with z reversed: targets with |x| <= 0.4 and
        // z <= 1 leave the camera alone. Otherwise lookAt.z is clamped to no more than 1; for
        // example, (0, 0, 1.8) becomes (0, 0, 1).
        if (!(target.x >= -0.4f && target.x <= 0.4f && target.z <= 1f))
        {
            SceneControllerOffline.instance.camera2.GetComponent<SmoothCamera>().lookAt = target;

            if (SceneControllerOffline.instance.camera2.GetComponent<SmoothCamera>().lookAt.z >= 1f)
            {
                SceneControllerOffline.instance.camera2.GetComponent<SmoothCamera>().lookAt.z = 1f;
            }
        }

        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().spin = isSpin;

        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().stop = false;
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average = v3d;

        // Same kick rule as CmdSentReturn: t == 1 adds and any other value subtracts, with vAdded
        // = 2*kick/time.
        if (t == 1)
        {
            SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().vAdded = (kick / time) * 2;

            if (isSpin)
                SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average += kick;
        }
        else
        {
            SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().vAdded = (-kick / time) * 2;
            if (isSpin)
                SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average -= kick;
        }

        // Same lift rule as CmdSentReturn: g becomes the scene's g plus 2*lift/time, and the
        // vertical start velocity gets lift added.
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().g = SceneControllerOffline.instance.g + ((lift / time) * 2);
        SceneControllerOffline.instance.ball.GetComponent<MyRigidBody>().v3Average.y += lift;

        SceneControllerOffline.instance.cpuTurn = true;
        SceneControllerOffline.instance.bounced = false;
        AudioManager.instance.PlayHit1();

        SceneControllerOffline.instance.serving = false;
    }

    [Command]
    public void CmdSpawnRacketWithAuthority(int t, int i)
    {
        // An index outside racketPrefabs, a null array or an empty slot makes the command do
        // nothing, so no exception is thrown on the server.
        if (racketPrefabs == null || t < 0 || t >= racketPrefabs.Length || racketPrefabs[t] == null)
            return;

        GameObject rp;
        // When i == 1, the racket goes to z -1.67 (spawnPosAI); any other value puts it at z 1.37.
        // Both spots share x 0, the same height and a 180-degree turn about y.
        Vector3 spawnPosAI = new Vector3(0, 0.92149997f, -1.67f);
        Vector3 spawnPos = new Vector3(0, 0.92149997f, 1.37f);

        if (i == 1)
        {
            rp = Instantiate(this.racketPrefabs[t], spawnPosAI, Quaternion.Euler(new Vector3(0f, -180f, 0f)));
        }
        else
        {
            rp = Instantiate(this.racketPrefabs[t], spawnPos, Quaternion.Euler(new Vector3(0f, -180f, 0f)));
        }

        // Gives authority over the new racket to the connection that sent this command.
        NetworkServer.SpawnWithClientAuthority(rp, connectionToClient);
    }

    [Command]
    public void CmdSetMatchAttibute()
    {
        // Sent by the joining client from Update, right after CmdJoined.
        MultiplayerManager.instance.Unlisted();
    }


    [Command]
    public void CmdSpawnRackets()
    {
        // Places prefab 0 at x -1 and prefab 1 at x 1, gives both to the client that owns this
        // object, and schedules each one to be destroyed after 50 seconds.
        GameObject redRacketPrefab = Instantiate(racketPrefabs[0], new Vector3(-1f, 1f, 0f), Quaternion.identity);
        GameObject blueRacketPrefab = Instantiate(racketPrefabs[1], new Vector3(1f, 1f, 0f), Quaternion.identity);

        NetworkServer.SpawnWithClientAuthority(redRacketPrefab, gameObject);
        Destroy(redRacketPrefab, 50f);
        NetworkServer.SpawnWithClientAuthority(blueRacketPrefab, gameObject);
        Destroy(blueRacketPrefab, 50f);
    }

    void Update()
    {
        // Once both ServerReady and ClientReady are set, the handshake is finished and Update does
        // nothing more.
        if (Datas.instance != null && Datas.instance.ServerReady && Datas.instance.ClientReady)
        {
            return;
        }
        // Only the local player's instance takes part, so each peer runs its side of the handshake
        // once, from its own object.
        if (isLocalPlayer == true)
        {
            if (isServer == true)
            {
                // On the host, whoIAm becomes 1 and NetworkServerReady is set directly, with no
                // message sent, since this code already runs on the server.
                if (ClientScene.ready && Datas.instance != null && !Datas.instance.ServerReady)
                {
                    GameManager.instance.whoIAm = 1;
                    Datas.instance.NetworkServerReady = true;
                }
            }
            else
            {
                // On a client, whoIAm becomes 2 and the two commands go out in order: first
                // CmdJoined, then CmdSetMatchAttibute. up stops a resend on later frames.
                if (ClientScene.ready && Datas.instance != null && !Datas.instance.ClientReady && !up)
                {
                    GameManager.instance.whoIAm = 2;
                    CallCmdJoined();
                    CallCmdSetMatchAttibute();
                    up = true;
                }
            }
        }
    }

    void UNetVersion() { }






    /// <summary>
    /// Server-side entry for a CmdPointDone message, registered in the static constructor. It logs
    /// an error and stops when no server is active, and otherwise calls CmdPointDone on the target
    /// object.
    /// </summary>
    protected static void InvokeCmdCmdPointDone(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPointDone called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdPointDone();
    }

    protected static void InvokeCmdCmdClientReady(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdClientReady called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdClientReady();
    }

    protected static void InvokeCmdCmdJoined(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdJoined called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdJoined();
    }

    /// <summary>
    /// Reads target2, time2, time, target and pos in the same order that CallCmdSentAtServe writes
    /// them; changing either side's order would mix up the values.
    /// </summary>
    protected static void InvokeCmdCmdSentAtServe(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSentAtServe called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdSentAtServe(reader.ReadVector3(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the arguments in the order CallCmdSentReturn writes them. t comes as a packed unsigned
    /// int and is cast back to int.
    /// </summary>
    protected static void InvokeCmdCmdSentReturn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSentReturn called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdSentReturn(reader.ReadVector3(), reader.ReadSingle(), reader.ReadVector3(), (int)reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadBoolean(), reader.ReadSingle());
    }

    /// <summary>
    /// Both t and i come as packed unsigned ints, in the order CallCmdSpawnRacketWithAuthority
    /// writes them.
    /// </summary>
    protected static void InvokeCmdCmdSpawnRacketWithAuthority(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnRacketWithAuthority called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdSpawnRacketWithAuthority((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdSetMatchAttibute(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetMatchAttibute called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdSetMatchAttibute();
    }

    protected static void InvokeCmdCmdSpawnRackets(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnRackets called on client.");
            return;
        }
        ((CommandControllerCenter)obj).CmdSpawnRackets();
    }


    /// <summary>
    /// On the host, the command runs in place. Otherwise the method writes the two header shorts,
    /// the command id and this object's netId, and sends the message on channel 0. It stops with an
    /// error if no client is active.
    /// </summary>
    public void CallCmdPointDone()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdPointDone called on server.");
            return;
        }

        if (isServer)
        {
            CmdPointDone();
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        // The id must equal the one registered for InvokeCmdCmdPointDone, or the server cannot
        // find the handler.
        networkWriter.WritePackedUInt32((uint)kCmdCmdPointDone);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdPointDone");
    }

    public void CallCmdClientReady()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdClientReady called on server.");
            return;
        }

        if (isServer)
        {
            CmdClientReady();
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdClientReady);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdClientReady");
    }

    public void CallCmdJoined()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdJoined called on server.");
            return;
        }

        if (isServer)
        {
            CmdJoined();
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdJoined);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdJoined");
    }

    public void CallCmdSentAtServe(Vector3 target2, float time2, float time, Vector3 target, Vector3 pos)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSentAtServe called on server.");
            return;
        }

        if (isServer)
        {
            CmdSentAtServe(target2, time2, time, target, pos);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSentAtServe);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Arguments follow the id and netId in the exact order InvokeCmdCmdSentAtServe reads them.
        networkWriter.Write(target2);
        networkWriter.Write(time2);
        networkWriter.Write(time);
        networkWriter.Write(target);
        networkWriter.Write(pos);
        SendCommandInternal(networkWriter, 0, "CmdSentAtServe");
    }

    public void CallCmdSentReturn(Vector3 target, float time, Vector3 kick, int t, Vector3 pos, bool isSpin, float lift)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSentReturn called on server.");
            return;
        }

        if (isServer)
        {
            CmdSentReturn(target, time, kick, t, pos, isSpin, lift);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSentReturn);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(target);
        networkWriter.Write(time);
        networkWriter.Write(kick);
        // t is written as a packed unsigned int; InvokeCmdCmdSentReturn casts it back to int in
        // the same position.
        networkWriter.WritePackedUInt32((uint)t);
        networkWriter.Write(pos);
        networkWriter.Write(isSpin);
        networkWriter.Write(lift);
        SendCommandInternal(networkWriter, 0, "CmdSentReturn");
    }

    public void CallCmdSpawnRacketWithAuthority(int t, int i)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawnRacketWithAuthority called on server.");
            return;
        }

        if (isServer)
        {
            CmdSpawnRacketWithAuthority(t, i);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSpawnRacketWithAuthority);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Writes t before i, matching the order in which InvokeCmdCmdSpawnRacketWithAuthority
        // reads them.
        networkWriter.WritePackedUInt32((uint)t);
        networkWriter.WritePackedUInt32((uint)i);
        SendCommandInternal(networkWriter, 0, "CmdSpawnRacketWithAuthority");
    }

    public void CallCmdSetMatchAttibute()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetMatchAttibute called on server.");
            return;
        }

        if (isServer)
        {
            CmdSetMatchAttibute();
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetMatchAttibute);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdSetMatchAttibute");
    }

    public void CallCmdSpawnRackets()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawnRackets called on server.");
            return;
        }

        if (isServer)
        {
            CmdSpawnRackets();
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSpawnRackets);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdSpawnRackets");
    }

    /// <summary>
    /// Client-side entry for RpcPointDone; it logs an error and stops when no client is active.
    /// </summary>
    protected static void InvokeRpcRpcPointDone(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPointDone called on server.");
            return;
        }
        ((CommandControllerCenter)obj).RpcPointDone();
    }

    protected static void InvokeRpcRpcSentAtServe(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSentAtServe called on server.");
            return;
        }
        ((CommandControllerCenter)obj).RpcSentAtServe(reader.ReadVector3(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the return-shot arguments in the order CallRpcSentReturn writes them, with t cast back
    /// from a packed unsigned int.
    /// </summary>
    protected static void InvokeRpcRpcSentReturn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSentReturn called on server.");
            return;
        }
        ((CommandControllerCenter)obj).RpcSentReturn(reader.ReadVector3(), reader.ReadSingle(), reader.ReadVector3(), (int)reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadBoolean(), reader.ReadSingle());
    }


    /// <summary>
    /// Server-side sender to clients; it stops with an error when no server is active. Unlike the
    /// CallCmd methods, there is no local shortcut, and the isServer checks in the Rpc methods stop
    /// the host from applying the shot a second time.
    /// </summary>
    public void CallRpcPointDone()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPointDone called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcPointDone);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcPointDone");
    }

    public void CallRpcSentAtServe(Vector3 target2, float time2, float time, Vector3 target, Vector3 pos)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSentAtServe called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        // The second header short differs from the value the CallCmd methods write, which
        // separates RPC messages from commands.
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSentAtServe);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(target2);
        networkWriter.Write(time2);
        networkWriter.Write(time);
        networkWriter.Write(target);
        networkWriter.Write(pos);
        SendRPCInternal(networkWriter, 0, "RpcSentAtServe");
    }

    public void CallRpcSentReturn(Vector3 target, float time, Vector3 kick, int t, Vector3 pos, bool isSpin, float lift)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSentReturn called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSentReturn);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(target);
        networkWriter.Write(time);
        networkWriter.Write(kick);
        networkWriter.WritePackedUInt32((uint)t);
        networkWriter.Write(pos);
        networkWriter.Write(isSpin);
        networkWriter.Write(lift);
        SendRPCInternal(networkWriter, 0, "RpcSentReturn");
    }

    /// <summary>
    /// Message ids, set in the static constructor and used both to tag outgoing messages and to
    /// look up their handlers; both peers must use the same values.
    /// </summary>
    static int kRpcRpcPointDone;
    static int kCmdCmdPointDone;
    static int kCmdCmdClientReady;
    static int kCmdCmdJoined;
    static int kRpcRpcSentAtServe;
    static int kCmdCmdSentAtServe;
    static int kCmdCmdSentReturn;
    static int kRpcRpcSentReturn;
    static int kCmdCmdSpawnRacketWithAuthority;
    static int kCmdCmdSetMatchAttibute;
    static int kCmdCmdSpawnRackets;

    /// <summary>
    /// Registers each id with its Invoke handler when the type is first used, before any message
    /// for this behaviour can be dispatched.
    /// </summary>
    static CommandControllerCenter()
    {
        kCmdCmdPointDone = 1467873014;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdPointDone, InvokeCmdCmdPointDone);
        kCmdCmdClientReady = 1868467548;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdClientReady, InvokeCmdCmdClientReady);
        kCmdCmdJoined = 386788357;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdJoined, InvokeCmdCmdJoined);
        kCmdCmdSentAtServe = -1094361944;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdSentAtServe, InvokeCmdCmdSentAtServe);
        kCmdCmdSentReturn = -1224028764;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdSentReturn, InvokeCmdCmdSentReturn);
        kCmdCmdSpawnRacketWithAuthority = -223896776;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdSpawnRacketWithAuthority, InvokeCmdCmdSpawnRacketWithAuthority);
        kCmdCmdSetMatchAttibute = -1855935157;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdSetMatchAttibute, InvokeCmdCmdSetMatchAttibute);
        kCmdCmdSpawnRackets = 680638254;
        NetworkBehaviour.RegisterCommandDelegate(typeof(CommandControllerCenter), kCmdCmdSpawnRackets, InvokeCmdCmdSpawnRackets);
        kRpcRpcPointDone = -125058080;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CommandControllerCenter), kRpcRpcPointDone, InvokeRpcRpcPointDone);
        kRpcRpcSentAtServe = 1402181394;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CommandControllerCenter), kRpcRpcSentAtServe, InvokeRpcRpcSentAtServe);
        kRpcRpcSentReturn = 934714874;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CommandControllerCenter), kRpcRpcSentReturn, InvokeRpcRpcSentReturn);
        NetworkCRC.RegisterBehaviour("CommandControllerCenter", 0);
    }

    /// <summary>
    /// There are no synced variables: OnSerialize reports no change and OnDeserialize reads
    /// nothing, so all state moves through the commands and RPCs.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
