/*
 * Runs the welcome popup, which invites the player to connect a Facebook account or go straight to
 * play. Awake looks up every child control by name, wires both play buttons to Play and both
 * connect buttons to Connect, and subscribes to connect-success, localization and screen-size
 * events; DestroyDialog undoes each of these. InitInfo picks either a first-connect layout with a
 * booster offer or a plain play-or-connect layout, then shows the dialog. Landscape and portrait
 * use separate backgrounds, and the dialog is scaled to fill the screen along one axis.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Welcome : Dialog {

    private static Welcome _instance;

    public Image popupBG;
    public Image vertical;
    public Button buttonFBconnectIdle;
    public Text tf_FBconnect;
    public Image FBconnectIcon;
    public Image boosterBG;
    public Text tf_boosterDiscription;
    public Image boosterIcon;
    public Text tf_booster;
    public Button buttonNothanksIdle;
    public Text tf_Nothanks;
    public Button buttonPlayIdle;
    public Text tf_play;
    public Button buttonConnectIdle;
    public Text tf_connect;
    public Image FBlogo;
    public bool adShowed;

    public static Welcome Instance 
    {
        get
        {
            return _instance;
        }
    }

    public override void Awake ()
    {
        _instance = this;
        animatedShow = false;

        popupBG = transform.FindChild("popupBG").GetComponent<Image> ();
        vertical = transform.FindChild("vertical").GetComponent<Image> ();

        buttonFBconnectIdle = transform.FindChild ("buttonFBconnectIdle").GetComponent<Button>();
        tf_FBconnect = buttonFBconnectIdle.gameObject.transform.FindChild ("tf_FBconnect").GetComponent<Text>();
        FBconnectIcon = buttonFBconnectIdle.gameObject.transform.FindChild ("FBconnectIcon").GetComponent<Image>();

        boosterBG = transform.FindChild ("boosterBG").GetComponent<Image>();
        tf_boosterDiscription = boosterBG.gameObject.transform.FindChild ("tf_boosterDiscription").GetComponent<Text>();
        boosterIcon = boosterBG.gameObject.transform.FindChild ("boosterIcon").GetComponent<Image>();
        tf_booster = boosterBG.gameObject.transform.FindChild ("tf_booster").GetComponent<Text>();

        buttonNothanksIdle = transform.FindChild ("buttonNothanksIdle").GetComponent<Button>();
        tf_Nothanks = buttonNothanksIdle.gameObject.transform.FindChild ("tf_Nothanks").GetComponent<Text>();

        buttonPlayIdle = transform.FindChild ("buttonPlayIdle").GetComponent<Button>();
        tf_play = buttonPlayIdle.gameObject.transform.FindChild ("tf_play").GetComponent<Text>();

        buttonConnectIdle = transform.FindChild ("buttonConnectIdle").GetComponent<Button>();
        tf_connect = buttonConnectIdle.gameObject.transform.FindChild ("tf_connect").GetComponent<Text>();
        FBlogo = buttonConnectIdle.gameObject.transform.FindChild ("FBlogo").GetComponent<Image>();

        buttonPlayIdle.onClick.AddListener(Play);
        buttonConnectIdle.onClick.AddListener(Connect);
        buttonFBconnectIdle.onClick.AddListener(Connect);
        buttonNothanksIdle.onClick.AddListener(Play);

        base.Awake ();

        FacebookController.onConnectSuccess += onConnectSuccess;
        GameEvents.OnLocalizationChanged += UpdateLocalization;
        UpdateLocalization ();

        GameEvents.OnScreenSizeChanged += this.OnScreenSizeChanged; 
        // Runs once at start so the right background and scale apply before the first screen-size
        // event; it needs popupBG and vertical, which were found above.
        OnScreenSizeChanged ();

        destroyable = true;
    }

    protected override void setCenterPos()
    {
        RectTransform rt = base.gameObject.GetComponent<RectTransform>();
        // Pins the dialog to its anchor point instead of using the base positioning.
        rt.anchoredPosition = new Vector3(0,0,0);
    }

    protected override void setScale()
    {
        float scale = 1;

        // Landscape fits the screen height to popupBG's height, and portrait fits the screen width
        // to vertical's width; e.g. a 1920×1080 screen with a 720-high popupBG gives scale 1.5.
        if(Screen.width >= Screen.height)
        {
            scale = Screen.height / popupBG.rectTransform.sizeDelta.y;
        }else{
            scale = Screen.width / vertical.rectTransform.sizeDelta.x;
        }

        RectTransform rt = base.gameObject.GetComponent<RectTransform>();
        rt.localScale = new Vector3(scale,scale,1);
    }

    public void UpdateLocalization()
    {
        tf_FBconnect.text = Localization.t("button_connect");
        tf_boosterDiscription.text = Localization.t("booster_the_first_time_connect");
        tf_Nothanks.text = Localization.t("button_no_thanks");
        tf_play.text = Localization.t("button_play");
        tf_connect.text = Localization.t("button_connect");
    }

    /// <summary>
    /// Raised through FacebookController.onConnectSuccess, so any successful login closes and
    /// destroys the popup.
    /// </summary>
    public void onConnectSuccess()
    {
        DialogManager.HideDialog(this);
        DestroyDialog ();
    }

    public void onInitFbFail()
    {
        Debug.Log ("Init Fb fail");
        // Passes Connect as the alert's callback, so the alert can start the login again.
        Alert.Instance.ShowMessage ("Fail connect to Facebook", "Error", Connect);
    }

    void Play()
    {
        SoundCollection.PlaySound("sound_click_button");
        // Hides and then destroys; DestroyDialog removes every listener and subscription added in
        // Awake.
        DialogManager.HideDialog(this);
        DestroyDialog ();
    }

    void Connect()
    {
        SoundCollection.PlaySound("sound_click_button");
        // Only starts the login; the popup closes later, when onConnectSuccess fires. The logged
        // level is the next one to play, e.g. 12 after 11 completed levels.
        FacebookInterface.Instance.Login();
        EventAnalysis.flurryController.Events(EventAnalysis._FBConnect_Click, new string[]
        {
            "level",
            (Main.user.levelsHistory.Count + 1).ToString()
        });
    }

    // Use this for initialization
    protected override void Start () 
    {
        base.Start ();
        base.gameObject.SetActive(true);
    }

    public void OnInitialize()
    {
        // Acts only when a Facebook session already exists: it reconnects if the server connection
        // check passes, and otherwise closes the popup as Play does.
        if(FB.IsLoggedIn)
        {
            if(FacebookInterface.Instance.facebookController.IsConnectionToServerOk())
            {
                Connect();
            }else{
                Play();
            }
        }
    }

    // Update is called once per frame
    void Update () 
    {
    }

    public void InitInfo()
    {
        // firstConnect switches between the two layouts: true shows the connect button, the
        // booster offer and No thanks; false shows Play and Connect.
        buttonPlayIdle.gameObject.SetActive(!Main.user.firstConnect);
        buttonConnectIdle.gameObject.SetActive(!Main.user.firstConnect);

        buttonFBconnectIdle.gameObject.SetActive(Main.user.firstConnect);
        boosterBG.gameObject.SetActive(Main.user.firstConnect);
        buttonNothanksIdle.gameObject.SetActive(Main.user.firstConnect);

        DialogManager.ShowDialog(this);
    }

    public override void OnScreenSizeChanged()
    {
        bool isVertical = Screen.width <= Screen.height;

        popupBG.gameObject.SetActive (!isVertical);
        vertical.gameObject.SetActive (isVertical);

        setScale();
    }

    public override void DestroyDialog()
    {
        if(!adShowed)
        {
            // adShowed lets EnterGame run at most once per Welcome instance, even if DestroyDialog
            // is called again.
            adShowed = true;
            EventAnalysis.EnterGame();
        }
        // Both main-game layouts recompute their screen size after the popup goes away.
        MainGame.Instance.OnScreenSizeChanged ();
        MainGameVertical.Instance.OnScreenSizeChanged ();

        buttonPlayIdle.onClick.RemoveListener(Play);
        buttonConnectIdle.onClick.RemoveListener(Connect);
        buttonFBconnectIdle.onClick.RemoveListener(Connect);
        buttonNothanksIdle.onClick.RemoveListener(Play);

        FacebookController.onConnectSuccess -= onConnectSuccess;
        GameEvents.OnLocalizationChanged -= UpdateLocalization;
        GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged; 

        base.DestroyDialog();
    }
}
