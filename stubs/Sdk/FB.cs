// Stand-in for the Facebook SDK: signs in as a user read from a settings file (FB_USERS_FILE, FB_USER), answers /me and /me/friends, records app requests.
// Init answers a frame later and fails when the users file can't be read; the session is kept across runs until Logout, in a file beside the prefs (PLAYERPREFS_FILE + ".fb").
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public delegate void FacebookDelegate(FBResult result);

public enum HttpMethod { GET, POST }

public class FBResult
{
    public string Error { get; private set; }
    public string Text { get; private set; }

    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }
}

public static class FB
{
    public class User
    {
        public string id;
        public string first_name;
        public string last_name;
        public string[] friends;
    }

    public class Request
    {
        public string message;
        public string[] to;
    }

    public static List<Request> requests = new List<Request>();

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = "";

    private static List<User> users = new List<User>();

    private static string SessionFile
    {
        get { return (Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json") + ".fb"; }
    }

    private class Plugin : UnityEngine.MonoBehaviour
    {
        public Action onInitComplete;

        private void Update()
        {
            Destroy(gameObject);
            onInitComplete();
        }
    }

    public static void Init(Action onInitComplete)
    {
        IsInitialized = ReadUsers();
        string session = File.Exists(SessionFile) ? File.ReadAllText(SessionFile) : "";
        IsLoggedIn = IsInitialized && users.Exists(u => u.id == session);
        UserId = IsLoggedIn ? session : "";
        new UnityEngine.GameObject("FB").AddComponent<Plugin>().onInitComplete = onInitComplete;
    }

    private static bool ReadUsers()
    {
        string path = Environment.GetEnvironmentVariable("FB_USERS_FILE");
        if (string.IsNullOrEmpty(path))
            path = Path.Combine(AppContext.BaseDirectory, "fb_users.json");
        try
        {
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
            users = JsonSerializer.Deserialize<Dictionary<string, List<User>>>(File.ReadAllText(path), options)["users"];
            return true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("FB: cannot read " + path + ": " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// The scope argument is ignored and no login dialog appears: the user comes from the session,
    /// FB_USER or the first user in the file, and the callback runs before Login returns, unlike
    /// the Facebook SDK, which asks the person to sign in and grant the scope's permissions.
    /// </summary>
    public static void Login(string scope, FacebookDelegate callback)
    {
        if (!ReadUsers())
        {
            callback(new FBResult("", "users file not read"));
            return;
        }

        string id = IsLoggedIn ? UserId : Environment.GetEnvironmentVariable("FB_USER");
        User user = string.IsNullOrEmpty(id) ? users[0] : users.Find(u => u.id == id);
        if (user == null)
        {
            Logout();
            UnityEngine.Debug.Log("FB: login failed for user " + id);
            callback(new FBResult("", "login failed"));
            return;
        }
        IsLoggedIn = true;
        UserId = user.id;
        File.WriteAllText(SessionFile, user.id);
        UnityEngine.Debug.Log("FB: logged in as " + user.id);
        callback(new FBResult(JsonSerializer.Serialize(new { user_id = user.id }), null));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
        File.Delete(SessionFile);
    }

    /// <summary>
    /// The method argument is ignored and the query string is dropped, so only two paths are
    /// answered from the users file; the Facebook SDK sends the call to the Graph API and answers
    /// later.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback)
    {
        User me = IsLoggedIn ? users.Find(u => u.id == UserId) : null;
        if (me == null)
        {
            callback(new FBResult("", "not logged in"));
            return;
        }
        switch (query.Split('?')[0])
        {
            case "/me":
                callback(new FBResult(JsonSerializer.Serialize(Describe(me)), null));
                break;
            case "/me/friends":
                List<object> data = new List<object>();
                foreach (string friendId in me.friends)
                {
                    User friend = users.Find(u => u.id == friendId);
                    if (friend != null)
                        data.Add(Describe(friend));
                }
                callback(new FBResult(JsonSerializer.Serialize(new { data = data }), null));
                break;
            default:
                callback(new FBResult("", "unknown query " + query));
                break;
        }
    }

    public static void AppRequest(string message, string[] to, FacebookDelegate callback)
    {
        // No request dialog appears here, whereas the Facebook SDK lets the person pick and
        // confirm the recipients before calling back.
        requests.Add(new Request { message = message, to = to });
        UnityEngine.Debug.Log("FB: app request \"" + message + "\" to " + string.Join(",", to));
        callback(new FBResult(JsonSerializer.Serialize(new { request = requests.Count.ToString(), to = to }), null));
    }

    private static object Describe(User user)
    {
        return new { id = user.id, first_name = user.first_name, last_name = user.last_name };
    }
}
