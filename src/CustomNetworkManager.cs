using UnityEngine;
using UnityEngine.Networking;

// The lobby's NetworkManager: the other side leaving a match that this side did not quit pays the one
// who stays.
public class CustomNetworkManager : NetworkManager
{
    public override void OnServerDisconnect(NetworkConnection conn)
    {
        OtherSideLeft();
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        OtherSideLeft();
    }

    void OtherSideLeft()
    {
        if (MultiplayerManager.instance == null || MultiplayerManager.instance.selfQuit)
            return;
        SceneControllerOffline scene = SceneControllerOffline.instance;
        if (scene != null && GameManager.instance.online && !GameManager.instance.mark && !scene.AnyoneWin())
            scene.WinOnline();
    }
}
