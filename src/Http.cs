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

    public static Action OnFail = _OnFail;
    private static event Action _OnFail;

    public static Http Instance
    {
        get { return _instance; }
    }

	// Use this for initialization
	private void Start () 
	{
        OnFail += () => { };
        _instance = this;
	}

    public void SetTemplate()
    {
        url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://api.game-server.example/api/";

        string SID = Main.user.lastLoginId == string.Empty ? FacebookInterface.Instance.myself.Id : Main.user.lastLoginId;

        template = new Dictionary<string, string>
        {
            { "token", "YOUR_API_TOKEN" },
            { "SID", SID },
            { "sns", "fb" }
        };
       
        Debug.Log(FacebookInterface.Instance.myself.Id);
    }

    public void AsynchronousPost(Dictionary<string, string> data, Action<JSONObject> callback)
    {
    
        WWWForm get_ = new WWWForm();
        string getString = "?";
        if (template == null)
        {
            SetTemplate();
           
        }

        foreach (KeyValuePair<string, string> pair in template)
        {
            get_.AddField(pair.Key, pair.Value);
            getString += pair.Key + "=" + (pair.Key == "token" ? "***" : pair.Value) + '&';
        }

        foreach (KeyValuePair<string, string> pair in data)
        {
            get_.AddField(pair.Key, pair.Value);
            getString += pair.Key + "=" + pair.Value + '&';
        }
        Debug.LogError(url + getString);

        WWW www = new WWW(url, get_);
        StartCoroutine(WaitForRequest(www, callback));
    }

    private IEnumerator WaitForRequest(WWW www, Action<JSONObject> callback)
    {
        nRequests++;
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.LogError("WWW Ok!: " + www.text);
            var data = new JSONObject(www.text);
            if(!data.IsNull)
                if (data["success"].b)
                {
                    callback(data);
                }
        }
        else
        {           
            OnFail();
            Alert.Instance.ShowMessage(Localization.t("no_internet"), "", null);
            Debug.Log("WWW Error: " + www.error);
         }
        nRequests--;
    }
}
