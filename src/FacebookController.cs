using System;

public class FacebookController
{
    public static Action onConnectSuccess = delegate {};

    private bool connectionOk = true;

    /// <summary>
    /// True from a login until the server sync after it has ended.
    /// </summary>
    private bool syncing;

    public FacebookController()
    {
        Http.OnFail += OnHttpFail;
        ServerData.onStartInitializeSuccess += OnServerStep;
    }

    /// <summary>
    /// False after a failed request, until the next answer of the sync.
    /// </summary>
    public bool IsConnectionToServerOk()
    {
        return connectionOk;
    }

    private void OnHttpFail()
    {
        connectionOk = false;
    }

    /// <summary>
    /// StartGame runs first because it replaces Main.user when another player logs in. Its
    /// answer starts the chain in OnServerStep.
    /// </summary>
    public void OnLoginSuccess()
    {
        syncing = true;
        ServerAPI.StartGame(ServerData.StartGame, 1, null);

        Main.user.isLoggedOn = true;
        Main.user.firstConnect = false;
        LocalStorage.Save();

        onConnectSuccess();
        GameEvents.OnFirstConnect();
    }

    /// <summary>
    /// ServerData raises 1 after StartGame, 2 after AddFriends and 3 after AddNotified. Coin
    /// syncs also answer through StartGame; they only mark the connection as working.
    /// </summary>
    private void OnServerStep(int step)
    {
        connectionOk = true;
        if (!syncing)
            return;

        switch (step)
        {
            case 1:
                string ids = string.Join(",", FacebookInterface.Instance.friends.ConvertAll(friend => friend.Id));
                ServerAPI.GetFriends(ServerData.AddFriends, ids, Main.user.levelsHistory.Count + 1, "all");
                break;
            case 2:
                ServerAPI.GetNotified(ServerData.AddNotified);
                break;
            case 3:
                syncing = false;
                Map.Instance.UpdateLevelChips();
                Map.Instance.UpdateEpisodes();
                break;
        }
    }
}
