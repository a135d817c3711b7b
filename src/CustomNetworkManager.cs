using UnityEngine;
using UnityEngine.Networking;

// The lobby's NetworkManager: the other side leaving a match that this side did not quit pays the one
// who stays, once the stake has been taken at the first point.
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
        // Only a match that both accepted, whose stake was taken and that nobody has won yet is paid for.
        SceneControllerOffline scene = SceneControllerOffline.instance;
        Datas datas = Datas.instance;
        if (scene != null && datas != null && datas.matchreadyserver && datas.matchreadyclient && !GameManager.instance.mark && scene.p1Score + scene.cpuScore > 0 && !scene.AnyoneWin())
            scene.WinOnline();
    }
}
