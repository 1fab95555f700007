/*
 * Singleton MonoBehaviour that sends form POST requests to a game server and passes parsed JSON
 * replies to callbacks. Start registers the instance. SetTemplate builds the URL and the fields
 * added to every request. AsynchronousPost merges those fields with the per-call data and hands
 * the request to the WaitForRequest coroutine, which counts in-flight requests in nRequests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Http : MonoBehaviour
{
    static Http _instance = null;
    public string url;

    public Dictionary<string, string> template;
    
    public int nRequests = 0;

    public static Action OnFail;

    public static Http Instance
    {
        get { return _instance; }
    }

	// Use this for initialization
	private void Start () 
	{
        // The empty handler keeps OnFail non-null, so invoking it in WaitForRequest does not throw
        // when nothing else has subscribed.
        OnFail += () => { };
        _instance = this;
	}

    public void SetTemplate()
    {
        url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://api.game-server.example/api/";

        // The session id is the stored last login id, or the Facebook user id when that is empty.
        string sid = Main.user.lastLoginId == string.Empty ? FacebookInterface.Instance.myself.Id : Main.user.lastLoginId;

        template = new Dictionary<string, string>
        {
            { "token", "YOUR_API_TOKEN" },
            { "SID", sid },
            { "sns", "fb" }
        };
       
        Debug.Log(FacebookInterface.Instance.myself.Id);
    }

    public void AsynchronousPost(Dictionary<string, string> data, Action<JSONObject> callback)
    {
    
        WWWForm form = new WWWForm();
        string query = "?";
        // The template is built on the first post if SetTemplate has not run yet.
        if (template == null)
        {
            SetTemplate();
           
        }

        foreach (KeyValuePair<string, string> pair in template)
        {
            form.AddField(pair.Key, pair.Value);
            // The query string is only used for the log line below; the token is masked there,
            // while the form carries the real value.
            query += pair.Key + "=" + (pair.Key == "token" ? "***" : pair.Value) + '&';
        }

        foreach (KeyValuePair<string, string> pair in data)
        {
            form.AddField(pair.Key, pair.Value);
            query += pair.Key + "=" + pair.Value + '&';
        }
        Debug.LogError(url + query);

        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www, callback));
    }

    private IEnumerator WaitForRequest(WWW www, Action<JSONObject> callback)
    {
        nRequests++;
        // Yielding the WWW suspends the coroutine until the request completes.
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.LogError("WWW Ok!: " + www.text);
            var data = new JSONObject(www.text);
            // The callback runs only for a non-null reply whose success field is true; other
            // replies are dropped, and nRequests is still decremented.
            if(!data.IsNull)
                if (data["success"].b)
                {
                    callback(data);
                }
        }
        else
        {           
            // On a network error, OnFail subscribers run and a localized no-connection alert is
            // shown; the callback is not called.
            OnFail();
            Alert.Instance.ShowMessage(Localization.t("no_internet"), "", null);
            Debug.Log("WWW Error: " + www.error);
         }
        nRequests--;
    }
}
