using UnityEngine;
using UnityEngine.Networking;

// The online lobby's keeper: holds the CustomNetworkManager on its object, outlives the load into the
// match, and knows whether this side left by itself (selfQuit) or the other side went.
public class MultiplayerManager : MonoBehaviour
{
    public static MultiplayerManager instance;
    public bool selfQuit;

    void Awake()
    {
        instance = this;
        gameObject.tag = "unet";
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (loadingmanager.instance != null)
            loadingmanager.instance.Deactive();
    }

    // The match is full: the host takes in no further players.
    public void Unlisted()
    {
        NetworkServer.dontListen = true;
        Debug.Log("Match unlisted: no further players can join");
    }
}
