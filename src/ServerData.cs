/*
 * Builds the game's server calls and applies the server's JSON replies to local state. ServerAPI
 * turns game actions into method-named field sets for Http.AsynchronousPost, and most progress
 * calls go through MobileSync, which sends level scores and a coin value. ServerData holds the
 * reply handlers: StartGame merges server history, episodes and coins into Main.user, while
 * AddFriends and AddNotified fill the friend and message lists, each raising
 * onStartInitializeSuccess. The static changeUser flag links both classes: it is set on a Facebook
 * user switch, blanks scores in MobileSync, makes StartGame replace local progress, and is cleared
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using U3DXT.Utils;
using UnityEngine;

public class ServerAPI
{
    
    public static bool startGameCalled = false;
    public static bool changeUser = false;
    public static void StartGame(Action<JSONObject> callback, int mobile, object Params, string Event = "", string group = "")
    {
       
        Debug.LogError("StartGame");
        // A Facebook id that differs from a non-empty stored login id resets Main.user to a new
        // AppUser, saves it and sets changeUser.
        if (FacebookInterface.Instance.myself.Id != Main.user.lastLoginId && Main.user.lastLoginId != string.Empty)
        {

            changeUser = true;
            Main.user = new AppUser();
            LocalStorage.Save();
        }

        // The id is stored before SetTemplate, so the template's SID is this user's id.
        Main.user.lastLoginId = FacebookInterface.Instance.myself.Id;
        Http.Instance.SetTemplate();

        // Only the first call in a run syncs; later calls only refresh the id and template.
        if (startGameCalled == false)
        {
            startGameCalled = true;

            // The first sync for this user on this device sends the local coins with fSync=1 and
            // sets the PlayerPrefs flag; later ones send the coin value -1.
            if(PlayerPrefs.GetInt("installCoin_" + Main.user.lastLoginId, 0) == 0)
            {
                MobileSync(callback, null, 1);

                PlayerPrefs.SetInt("installCoin_" + Main.user.lastLoginId, 1);
            }
            else
            {
                MobileSync(callback, -1);
            }
           
        }

        LocalStorage.Save();
    }
    public static void SaveLevelProgress(Action<JSONObject> callback, int mobile, object Params, string Event = "", string group = "")
    {
        Debug.LogError("SaveLevelProgress");
       MobileSync(callback, -1);
    }
    public static void SaveBalance(Action<JSONObject> callback, int balance)
    {

        Debug.LogError("SaveBalance");
        Debug.Log("AsynchronousPost + balance = "+ balance);
        // The coin value sent is balance plus current coins: balance 50 with 120 coins sends 170.
        MobileSync(callback, balance + Main.user.coins);
        
    }

    public static void SyncCoin(Action<JSONObject> callback)
    {
        MobileSync(callback, -1);
    }

    /// <summary>
    /// The coin field is the given balance when one is passed, else Main.user.coins. Scores are the
    /// level history joined by commas, so [1200, 800] gives "1200,800", and they are sent empty
    /// while changeUser is set.
    /// </summary>
    static void MobileSync(Action<JSONObject> callback, int? balance = null, int firstSync = 0)
    {
        string scores = string.Join(",", Array.ConvertAll<long, string>(Main.user.levelsHistory.ToArray(), delegate(long lvl) { return lvl.ToString(); }));
        int coins;
        if (balance != null)
            coins = balance.Value;
        else
            coins = Main.user.coins;
        if(changeUser)
        {
            scores = string.Empty;
        }

        Dictionary<string, string> parameters = new Dictionary<string, string>{
            { "method", "MobileSync" },             
            { "android", UnityRenatusSDK.Instance().mac_adress },
            { "scores", scores },
            { "coin", coins.ToString() }
        };

        
        // fSync is added only for a non-zero firstSync.
        if (firstSync != 0)
            parameters.Add("fSync", firstSync.ToString());

        Http.Instance.AsynchronousPost(
            parameters, callback);
    }

    public static void GetFriends(Action<JSONObject> callback, string sids, int level, string type)
    {
        Debug.LogError("GetFriends");
        Http.Instance.AsynchronousPost(new Dictionary<string, string>{
            {"method", "GetFriends"},
            {"sids", sids},
            {"level", level.ToString()},
            {"type", type}
        }, callback);
    }

    public static void SendNotified(Action<JSONObject> callback, string fids, int type, int item, string message, int id = 0, string sids = "")
    {
        Debug.LogError("SendNotified");
        Http.Instance.AsynchronousPost(new Dictionary<string, string>{
            {"method", "SendNotified"},
            {"fids", fids},
            {"type", type.ToString()},
            {"item", item.ToString()},
            {"message", message},           
            {"sids", sids},
            {"id", id.ToString()}
        }, callback);
    }

    public static void BuyItems(Action<JSONObject> callback, int id)
    {
        Debug.LogError("BuyItems");
        // id is not sent; this is a plain MobileSync with the local coins.
        MobileSync(callback);
    }

    public static void GetNotified(Action<JSONObject> callback)
    {
        Http.Instance.AsynchronousPost(new Dictionary<string, string>{
            {"method", "GetNotified"}
        }, callback);
    }

    public static void AcceptGift(Action<JSONObject> callback, int id)
    {
        Http.Instance.AsynchronousPost(new Dictionary<string, string>{
            {"method", "AcceptGift"},
            {"id", id.ToString()}
        }, callback);
    }
}




public class ServerData
{
    public delegate void Callback(int param);

    /// <summary>
    /// The empty initial handler means raising the event needs no null check; its argument tells
    /// which reply finished: 1 start game, 2 friends, 3 notifications.
    /// </summary>
    public static event Callback onStartInitializeSuccess = (a) => { };

    public static List<ServerEntity> serverEntities = new List<ServerEntity>();
    public static List<MessageEntity> messageEntities = new List<MessageEntity>();

    public static void IgnoreResponse(JSONObject json)
    {
       
    }

    public static void StartGame(JSONObject json)
    {
      
        // The friend list is reset here; AddFriends only appends to it.
        serverEntities = new List<ServerEntity>();
        ServerEntity player = new ServerEntity();

        player.levelsHistory = json["history"].list.ConvertAll(JSONObjectToLevelHistory);
        if (ServerAPI.changeUser)
        {
            // After a user switch, the local history is cleared so the server's history is taken
            // as it is.
            Main.user.levelsHistory = new List<long>();
        }
        // Each level keeps the higher score. When the server has more levels, extra server levels
        // are appended only while their score is above zero: local [100] and server [80, 300, 0]
        // give [100, 300].
        if (Main.user.levelsHistory.Count < player.levelsHistory.Count)
        {
            for(int i = 0; i < Main.user.levelsHistory.Count; i++)
            {
                if (Main.user.levelsHistory[i] < player.levelsHistory[i].scores)
                        Main.user.levelsHistory[i] = player.levelsHistory[i].scores;
            }
            for(int i = Main.user.levelsHistory.Count; i < player.levelsHistory.Count; i++)
            {
                if(player.levelsHistory[i].scores > 0)
                    Main.user.levelsHistory.Add(player.levelsHistory[i].scores);
            }

        }
        else
        {
            // Otherwise only the levels the server has are compared, and extra local levels stay.
            for(int i = 0; i < player.levelsHistory.Count; i++)
            {
                if(Main.user.levelsHistory[i] < player.levelsHistory[i].scores)
                    Main.user.levelsHistory[i] = player.levelsHistory[i].scores;
            }
        }
        
        // Server episode N yields unlocked episodes 2 to N, so 4 gives [2, 3, 4], and 1 or less
        // gives none.
        for (int i = 0; i < JSONObjectToInt(json["game"]["episode"]) - 1; i++)
        {
            player.episodes.Add(i + 2);
        }
        // Server episodes replace the local list when the server has more, and always after a user
        // switch; changeUser is then cleared.
        if (Main.user.unlockedEpisodes.Count < player.episodes.Count)
        {
            Main.user.unlockedEpisodes = player.episodes;
        }
        if(ServerAPI.changeUser)
            Main.user.unlockedEpisodes = player.episodes;
        ServerAPI.changeUser = false;
        // Coins always take the server's currency value, with any fraction dropped.
        Main.user.coins = (int)json["game"]["currency"].n;
        LocalStorage.Save();

        onStartInitializeSuccess(1);
    }
    public static void AddFriends(JSONObject json)
    {
        // Friends come as an object keyed by sid. Each friend's episodes also add its sid to the
        // map episode at index episode - 2, matching the numbering from 2 used in StartGame.
        if (json["friends"].Count > 0)
        {
            json = json["friends"];
            for (int i = 0; i < json.keys.Count; i++)
            {
                ServerEntity friend = new ServerEntity();
                friend.sid = json.keys[i];
                friend.episodes = json[i]["episodes"].list.ConvertAll(JSONObjectToInt);
                friend.petition.life = json[i]["petitions"]["life"].b;
                friend.petition.episode = json[i]["petitions"]["episode"].b;
                friend.received.life = json[i]["received"]["life"].b;
                friend.received.boosters = json[i]["received"]["boosters"].list.ConvertAll(JSONObjectToInt);
                friend.sended.life = json[i]["sended"]["life"].b;
                friend.sended.boosters = json[i]["sended"]["boosters"].list.ConvertAll(JSONObjectToInt);
                friend.levelsHistory = json[i]["history"].list.ConvertAll(JSONObjectToLevelHistory);
                serverEntities.Add(friend);
                foreach (int episode in friend.episodes)
                {
                    Map.Instance.episodes[episode - 2].sids.Add(friend.sid);
                }
            }
        }
        // Raised even when the reply lists no friends.
        onStartInitializeSuccess(2); 
       
    }

    public static bool BuyItemRespond(JSONObject json)
    {
        // True only when the reply has a true success field, and then coins are set to the server
        // currency.
        if(json.HasField("success") && json["success"].b)
        {
            Main.user.coins = (int)json["game"]["currency"].n;
            return true;
        }
        return false;
    }

    public static void AddNotified(JSONObject json)
    {
        json = json["notifications"];

        // The list is rebuilt for each reply; ITEM_3_EXTRA_MOVES items are skipped, and
        // Main.user.messages counts only the kept ones.
        messageEntities = new List<MessageEntity>();

        for (int i = 0; i < json.Count; i++)
        {
            MessageEntity message = new MessageEntity();
            message.id = JSONObjectToInt(json[i]["id"]);
            message.sid = JSONObjectToString(json[i]["sid"]);
            message.item = JSONObjectToInt(json[i]["item"]);
            message.type = JSONObjectToInt(json[i]["type"]);

            
                    
            if (message.item == Booster.ITEM_3_EXTRA_MOVES)
                continue;
            
            messageEntities.Add(message);

            // Life and episode-unlock gifts are also reported as analytics events.
            if (message.item == Booster.ITEM_GIFT_LIFE)
            {
                EventAnalysis.flurryController.SimpleEvent(EventAnalysis._Ask_life_received);
            }
            if (message.item == Booster.ITEM_OPEN_EPISODE )
            {
                EventAnalysis.flurryController.SimpleEvent(EventAnalysis._Ask_unlock_received);
            }
        }
        Main.user.messages = messageEntities.Count;
        onStartInitializeSuccess(3); 
    }

    private static string JSONObjectToString(JSONObject input)
    {
        // Removes the first and last characters of the JSON text, which strips the quotes from a
        // string value: "abc" becomes abc.
        var str = input.ToString().Remove(0,1);
        return str.Remove(str.Length-1,1);
    }

    private static int JSONObjectToInt(JSONObject input)
    {
        // The JSON number is cast, dropping any fraction.
        return (int)input.n;
    }
    private static long JSONObjectToLong(JSONObject input)
    {
        return (long)input.n;
    }
    private static ServerEntity.Level JSONObjectToLevelHistory(JSONObject input)
    {
        return new ServerEntity.Level { scores = JSONObjectToLong(input["scores"]), stars = JSONObjectToInt(input["stars"]) };
    }

    /// <summary>
    /// Friends whose history has more than level entries.
    /// </summary>
    public static List<ServerEntity> GetEntitiesByLevelOver(int level)
    {
        return serverEntities.FindAll(x => x.levelsHistory.Count > level);
    }

    public static ServerEntity GetEntityByLevel(int level)
    {
        // The first friend whose history length equals level, or null if there is none.
        return serverEntities.Find(x => x.levelsHistory.Count == level);
    }

    public static ServerEntity GetEntityById(string id)
    {
        return serverEntities.Find(x => x.sid == id);
    }
}
