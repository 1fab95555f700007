// Stand-in for the game's server: answers the game's form posts from per-SID state kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class GameServer
{
    const int ITEM_OPEN_EPISODE = 10;
    const int ITEM_GIFT_LIFE = 11;
    const int GIFT = 1, REQUEST = 2;

    public class Player
    {
        public List<long> scores = new List<long>();
        public int coins;
        public int episodes;
    }

    public class Notification
    {
        public int id;
        public string sid;
        public string to;
        public int item;
        public int type;
        public bool open = true;
    }

    public Dictionary<string, Player> players = new Dictionary<string, Player>();
    public List<Notification> notifications = new List<Notification>();

    int lastId;
    string prefix;
    HttpListener listener;
    Thread thread;

    public GameServer(int port)
    {
        prefix = "http://127.0.0.1:" + port + "/api/";
    }

    public void Start()
    {
        listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        thread = new Thread(Listen);
        thread.IsBackground = true;
        thread.Start();
    }

    public void Stop()
    {
        listener.Close();
        thread.Join();
    }

    void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }

            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] answer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Answer(HttpUtility.ParseQueryString(body))));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    object Answer(NameValueCollection form)
    {
        string sid = form["SID"] ?? string.Empty;
        bool known = players.ContainsKey(sid);
        if (!known)
            players[sid] = new Player();
        Player me = players[sid];

        switch (form["method"])
        {
            case "MobileSync":
                string[] scores = Split(form["scores"]);
                for (int i = 0; i < scores.Length; i++)
                {
                    long score = long.Parse(scores[i]);
                    if (i < me.scores.Count)
                        me.scores[i] = Math.Max(me.scores[i], score);
                    else
                        me.scores.Add(score);
                }
                int coin = int.Parse(form["coin"]);
                // The first sync of an install (fSync=1) sets the balance of a new player only.
                if (coin != -1 && !(form["fSync"] == "1" && known))
                    me.coins = coin;
                return new { success = true, game = Game(me), history = History(me) };

            case "GetFriends":
                Dictionary<string, object> friends = new Dictionary<string, object>();
                foreach (string fid in Split(form["sids"]))
                {
                    if (!players.ContainsKey(fid))
                        continue;
                    friends[fid] = new
                    {
                        episodes = Enumerable.Range(2, players[fid].episodes),
                        petitions = new { life = Sent(fid, sid, ITEM_GIFT_LIFE, REQUEST), episode = Sent(fid, sid, ITEM_OPEN_EPISODE, REQUEST) },
                        received = new { life = Sent(fid, sid, ITEM_GIFT_LIFE, GIFT), boosters = new int[0] },
                        sended = new { life = Sent(sid, fid, ITEM_GIFT_LIFE, GIFT), boosters = new int[0] },
                        history = History(players[fid])
                    };
                }
                return new { success = true, friends = friends };

            case "SendNotified":
                foreach (string fid in Split(form["fids"]))
                {
                    lastId++;
                    notifications.Add(new Notification { id = lastId, sid = sid, to = fid, item = int.Parse(form["item"]), type = int.Parse(form["type"]) });
                }
                return new { success = true };

            case "GetNotified":
                return new
                {
                    success = true,
                    notifications = notifications.Where(n => n.open && n.to == sid).Select(n => new { id = n.id, sid = n.sid, item = n.item, type = n.type })
                };

            case "AcceptGift":
                int id = int.Parse(form["id"]);
                Notification notification = notifications.Find(n => n.open && n.to == sid && n.id == id);
                if (notification != null)
                {
                    notification.open = false;
                    // An accepted request becomes a gift from the accepter to the asker.
                    if (notification.type == REQUEST)
                        notifications.Add(new Notification { id = ++lastId, sid = sid, to = notification.sid, item = notification.item, type = GIFT });
                    else if (notification.item == ITEM_OPEN_EPISODE)
                        me.episodes++;
                }
                return new { success = true, game = Game(me) };
        }
        return new { success = false, error = "unknown method" };
    }

    // A request from one SID to another with this item still open, or a gift of it ever sent.
    bool Sent(string from, string to, int item, int type)
    {
        return notifications.Exists(n => n.sid == from && n.to == to && n.item == item && n.type == type && (n.open || type == GIFT));
    }

    static object Game(Player player)
    {
        return new { currency = player.coins, episode = 1 + player.episodes };
    }

    static object History(Player player)
    {
        return player.scores.Select(s => new { scores = s, stars = 0 });
    }

    static string[] Split(string list)
    {
        return (list ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
    }
}
