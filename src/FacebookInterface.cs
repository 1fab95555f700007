using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FacebookInterface
{
    private static FacebookInterface _instance;

    public static FacebookInterface Instance
    {
        get
        {
            if (_instance == null)
                _instance = new FacebookInterface();
            return _instance;
        }
    }

    /// <summary>
    /// The logged-in player; before login an entity with an empty Id.
    /// </summary>
    public FacebookEntity myself = new FacebookEntity { Id = "", FirstName = "", LastName = "" };

    public List<FacebookEntity> friends = new List<FacebookEntity>();

    public FacebookController facebookController = new FacebookController();

    public void Initialize()
    {
        FB.Init(OnInitComplete);
    }

    private void OnInitComplete()
    {
        Debug.Log("FB.Init done, logged in: " + FB.IsLoggedIn);
        if (FB.IsInitialized)
            Welcome.Instance.OnInitialize();
        else
            Welcome.Instance.onInitFbFail();
    }

    /// <summary>
    /// Logs in, then reads the player and the friends; a failure at any step opens an Alert
    /// whose Retry starts the login again.
    /// </summary>
    public void Login()
    {
        FB.Login("public_profile,user_friends", OnLogin);
    }

    private void OnLogin(FBResult result)
    {
        if (!Failed(result))
            FB.API("/me", HttpMethod.GET, OnMe);
    }

    private void OnMe(FBResult result)
    {
        if (Failed(result))
            return;

        myself = ToEntity(new JSONObject(result.Text));
        FB.API("/me/friends", HttpMethod.GET, OnFriends);
    }

    private void OnFriends(FBResult result)
    {
        if (Failed(result))
            return;

        friends = new JSONObject(result.Text)["data"].list.ConvertAll(ToEntity);
        facebookController.OnLoginSuccess();
    }

    private bool Failed(FBResult result)
    {
        if (result.Error == null)
            return false;

        Debug.Log("Facebook error: " + result.Error);
        Alert.Instance.ShowMessage(Localization.t("facebook_error"), "", Login);
        return true;
    }

    private static FacebookEntity ToEntity(JSONObject json)
    {
        return new FacebookEntity { Id = json["id"].str, FirstName = json["first_name"].str, LastName = json["last_name"].str };
    }

    public void Logout()
    {
        FB.Logout();
        ServerAPI.startGameCalled = false;
        // The next login's sync adds the friends to the episode gates again.
        foreach (EpisodeUnlockItem episode in Map.Instance.episodes)
            episode.sids.Clear();
        Main.user.isLoggedOn = false;
        LocalStorage.Save();
    }

    /// <summary>
    /// Avatars are placeholder art named by the user id.
    /// </summary>
    public void LoadImage(string id, Image image)
    {
        image.sprite = Resources.Load<Sprite>("Avatars/" + id);
    }

    /// <summary>
    /// ids is a comma list of friend ids, as AskForHelp builds it.
    /// </summary>
    public void SendNotifications(string ids)
    {
        FB.AppRequest(Localization.t("facebook_request_message"), ids.Split(','), OnRequestSent);
    }

    private void OnRequestSent(FBResult result)
    {
        Debug.Log("FB.AppRequest: " + (result.Error ?? result.Text));
    }
}
