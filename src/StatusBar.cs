/*
 * Drives the top status bar shown over the map: every frame it copies lives, the refill timer,
 * coins and message counts from Main.user into its labels, and each block or button opens the
 * matching dialog through that dialog's InitInfo. Awake finds every child by name, sets the scale,
 * hooks the screen-size and localization events and starts with the settings panel collapsed.
 * Start then attaches the click handlers. The settings area switches between a collapsed image and
 * an expanded SoundSettings panel holding help and Facebook buttons. HideMap and ShowMap move
 * between map and level, toggling the bar and refreshing both game layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using U3DXT.iOS.Notifications;

public class StatusBar : MonoBehaviour
{
    public float width;
    public float height;

    public Button buttonDaiilyBonusIdle;

    public Button livesBlock;
    public Button coinsBlock;
    public Button messagesBlock;

    public Image settings;

    public Button buttonShop;
    public Button buttonAddLives;
    public Button buttonAddCoins;
    public Button buttonMessages;
    public Button buttonSettings;

    public Text textFieldLivesCount;
    public Text textFieldTimer;
    public Text textFieldCoins;
    public Text textFieldMessages;

    //For the settings dialog
    public Image soundSettingsOff;
    public SoundSettings soundSettings;
    public Button buttonOff;
    public Button buttonHelp;
    public Button buttonFacebook;

    /// <summary>
    /// Set in Awake and never cleared, so it points at the most recently awakened bar.
    /// </summary>
    private static StatusBar _instance;
    public bool isGameStarted;

    public static StatusBar Instance
    {
        get
        {
            return _instance; 
        }
    }

    /// <summary>
    /// Every lookup overwrites whatever the inspector assigned, so renaming a child object breaks
    /// this with a null reference on load. Button lookups for the lives and coins blocks both use
    /// "buttonBuy", which works only because each search starts under its own block.
    /// </summary>
    void Awake()
    {
        _instance = this;

        livesBlock = transform.FindChild("livesBlock").gameObject.GetComponent<Button>();
        coinsBlock = transform.FindChild("coinsBlock").gameObject.GetComponent<Button>();
        messagesBlock = transform.FindChild("messagesBlock").gameObject.GetComponent<Button>();
        textFieldLivesCount = livesBlock.transform.FindChild("textFieldLivesCount").gameObject.GetComponent<Text>();
        textFieldTimer = livesBlock.transform.FindChild("textFieldValue").gameObject.GetComponent<Text>();
        textFieldCoins = coinsBlock.transform.FindChild("textFieldValue").gameObject.GetComponent<Text>();
        textFieldMessages = messagesBlock.transform.FindChild("textFieldValue").gameObject.GetComponent<Text>();

        buttonShop = transform.FindChild("buttonShop").gameObject.GetComponent<Button>();
        buttonAddLives = livesBlock.transform.FindChild("buttonBuy").gameObject.GetComponent<Button>();
        buttonAddCoins = coinsBlock.transform.FindChild("buttonBuy").gameObject.GetComponent<Button>();
        buttonMessages = messagesBlock.transform.FindChild("buttonMessages").gameObject.GetComponent<Button>();
        settings = transform.FindChild("settings").gameObject.GetComponent<Image>();

        buttonSettings = settings.transform.FindChild("buttonSettings").gameObject.GetComponent<Button>();
        soundSettingsOff = settings.transform.FindChild("settingsOff").gameObject.GetComponent<Image>();
        soundSettings = settings.transform.FindChild("settingsOn").gameObject.GetComponent<SoundSettings>();
        buttonHelp = soundSettings.transform.FindChild("buttonHelp").gameObject.GetComponent<Button>();
        buttonFacebook = soundSettings.transform.FindChild("buttonFacebook").gameObject.GetComponent<Button>();
        // Called directly, before the panel is deactivated at the end of Awake.
        soundSettings.Awake();

        setScale();

        GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
        GameEvents.OnLocalizationChanged += UpdateLocalization;

        UpdateLocalization();

        // The expanded panel starts hidden, so settingsOff must start visible for the toggle in
        // OnSettingsShowClick to keep exactly one of the two shown.
        soundSettings.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
        GameEvents.OnLocalizationChanged -= UpdateLocalization;
    }

    void Start()
    {
        // The add button and the whole block open the same dialog, for both lives and coins.
        buttonSettings.onClick.AddListener(OnSettingsShowClick);
        buttonAddLives.onClick.AddListener(ShowGetMoreLives);
        livesBlock.onClick.AddListener(ShowGetMoreLives);
        buttonAddCoins.onClick.AddListener(ShowBank);
        coinsBlock.onClick.AddListener(ShowBank);
        messagesBlock.onClick.AddListener(ShowMessages);
        buttonMessages.onClick.AddListener(ShowMessages);
        buttonShop.onClick.AddListener(ShowShop);
        buttonHelp.onClick.AddListener(ShowHelp);
        buttonFacebook.onClick.AddListener(ShowFacebook);
    }

    public void ShowGetMoreLives()
    {
        GetMoreLives.Instance.InitInfo();
    }

    public void ShowFacebook()
    {
        // The "level" value is the next level to play: with 4 entries in levelsHistory it logs
        // "5".
        EventAnalysis.flurryController.Events(
            EventAnalysis._FBConnect_Click, 
            "level", (Main.user.levelsHistory.Count + 1).ToString());

        // A logged-in player gets the logout dialog, and anyone else goes straight to the login
        // call.
        if (FB.IsLoggedIn)
            FacebookLogout.Instance.InitInfo();
        else
            FacebookInterface.Instance.Login();        
    }

    public void ShowBank()
    {
        Bank.Instance.InitInfo();
        EventAnalysis.flurryController.Events(
            EventAnalysis._Coins_bank_open,
            "level", (Main.user.levelsHistory.Count + 1).ToString(),
            "place", Globals.gameType.ToString());
    }

    public void ShowMessages()
    {
        Messages.Instance.InitInfo();
    }

    public void ShowShop()
    {
        Shop.Instance.InitInfo();
    }

    public void ShowHelp()
    {
        Help.Instance.InitInfo();
    }

    private void OnScreenSizeChanged()
    {
        setScale();
    }

    void Update()
    {
        UpdateTimer();
        // Collapses the settings panel on any press over UI unless the selected object lies inside
        // the settings hierarchy. A press outside all UI leaves it open.
        if (Input.GetMouseButtonDown(0) && EventSystem.current.IsPointerOverGameObject()) 
        {
            if (EventSystem.current.currentSelectedGameObject == null ||
                !EventSystem.current.currentSelectedGameObject.transform.IsChildOf(settings.transform))
            {
                soundSettings.gameObject.SetActive(false);
                soundSettingsOff.gameObject.SetActive(true);
            }
        }

    }

    void OnSettingsShowClick()
    {
        SoundCollection.PlaySound("sound_click_button");
        // Both objects are flipped, so they stay opposite only if they were opposite before.
        soundSettings.gameObject.SetActive(!soundSettings.gameObject.activeSelf);
        soundSettingsOff.gameObject.SetActive(!soundSettingsOff.gameObject.activeSelf);
    }

    private void UpdateTimer()
    {
        // A running timer shows the countdown and the add button. With no timer, the bar switches
        // to the "max" text only when lives equal maxLives; otherwise the labels keep their last
        // text.
        if (Main.user.livesTimer != null)
        {
            textFieldTimer.text = Main.user.livesTimer.GetTimeString("MM:SS");
            buttonAddLives.gameObject.SetActive(true);
        }
        else
        {
            if (Main.user.lives == Main.user.maxLives)
            {
                buttonAddLives.gameObject.SetActive(false);
                textFieldTimer.text = Localization.t("lives_max");
            }
        }

        textFieldCoins.text = Main.user.coins.ToString();
        textFieldMessages.text = Main.user.messages.ToString();
        textFieldLivesCount.text = Main.user.lives.ToString();
    }

    /// <summary>
    /// The longer screen side is divided by width, so that side always spans width local units.
    /// Example: width 640 on a 1136x640 screen gives scale 1.775 and sizeDelta 640x360.6; in
    /// portrait it gives 360.6x640.
    /// </summary>
    protected void setScale()
    {
        float scale;
        if (Screen.width > Screen.height)
            scale = Screen.width / width;
        else
            scale = Screen.height / width;

        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.localScale = new Vector3(scale, scale, 1);
        rt.anchoredPosition = new Vector3(0, 0, 0);
        rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
    }

    public void HideMap()
    {
        Map.Instance.SetVisible(false);
        StatusBar.Instance.gameObject.SetActive(false);

        // The flag is set before both layouts refresh their size.
        isGameStarted = true;
        MainGame.Instance.OnScreenSizeChanged();
        MainGameVertical.Instance.OnScreenSizeChanged();
    }

    public void ShowMap()
    {
        // The field is destroyed before the map is made visible again.
        Globals.field.DestroyObject();
        Map.Instance.SetVisible(true);
        StatusBar.Instance.gameObject.SetActive(true);

        isGameStarted = false;        
        MainGame.Instance.OnScreenSizeChanged();
        MainGameVertical.Instance.OnScreenSizeChanged();
    }

    public void UpdateLocalization()
    {
        buttonShop.transform.Find("tf_shop").GetComponent<Text>().text = Localization.t("info_statusbar_shop");
    }
}
