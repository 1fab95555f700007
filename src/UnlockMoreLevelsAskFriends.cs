/*
 * Shows the locked-episode popup, which offers two ways past the lock: buy the episode with coins
 * or ask friends for it. InitInfo works out the next episode from the completed-level count, loads
 * friend avatars and the price, then shows the dialog. The buy path may sync coins with the server
 * before BoosterOffer makes the purchase, and OnBuyEpisodeDone records the unlock, saves and
 * refreshes the map. The ask path hides this dialog and opens one of two follow-up dialogs, chosen
 * by login state. The static instance is set in Awake and cleared in DestroyDialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockMoreLevelsAskFriends : Dialog {
    public Image popupBG;
    public Button buttonEnter;
    public Text tf_buttonEnter;
    public Button buttonBuyIdle;
    public Text textFieldPrice;
    public Image coin;
    public Text tf_title;
    public Text tf_buttonBuyIdle;

    /// <summary>
    /// Sized from AVATARS_COUNT, which as a static field is already 3 when instances are built;
    /// Awake pairs each slot with a child named avatar1, avatar2 and so on.
    /// </summary>
    public Image[] avatars = new Image[AVATARS_COUNT];

    private static UnlockMoreLevelsAskFriends _instance;

    private int currentEpisode;

    public static int AVATARS_COUNT = 3;

    internal static SimpleTimer unlockMoreLevelsTimer;

    public static UnlockMoreLevelsAskFriends Instance
    {
        get
        {
            // Created on first access through Dialog.SetInstance and reset to null by
            // DestroyDialog, so a later access creates it again.
            if (_instance == null)
            {
                Dialog.SetInstance<UnlockMoreLevelsAskFriends>(out UnlockMoreLevelsAskFriends._instance);
            }

            return _instance;
        }
    }

    public override void Awake()
    {
        UnlockMoreLevelsAskFriends._instance = this;

        buttonClose = transform.FindChild("buttonClose").GetComponent<Button>();

        for (int i = 0; i < avatars.Length; i++)
        {
            transform.FindChild("avatar" + (i + 1)).GetComponent<Button>().onClick.AddListener(ShowAskForHelp);
        }

        buttonBuyIdle.onClick.AddListener(BuyEpisodeHandler);
        buttonEnter.onClick.AddListener(ShowAskForHelp);

        base.Awake();

        GameEvents.OnLocalizationChanged += UpdateLocalization;

        UpdateLocalization();
    }

    private void BuyEpisodeHandler()
    {
        SoundCollection.PlaySound("sound_click_button");
        // With a stored login id, the coin balance is first synced from the server, and the
        // purchase runs only inside that callback after ServerData.StartGame has applied the
        // response.
        if (Main.user.lastLoginId != string.Empty)
        {
            ServerAPI.SyncCoin(delegate (JSONObject json)
            {
                ServerData.StartGame(json);
                BoosterOffer.Instance.BuyBoosterById(Booster.ITEM_OPEN_EPISODE, new System.Action(OnBuyEpisodeDone), null);
            });
        }
        else
        {
            BoosterOffer.Instance.BuyBoosterById(Booster.ITEM_OPEN_EPISODE, new System.Action(OnBuyEpisodeDone), null);
        }
    }

    private void OnBuyEpisodeDone()
    {
        // The logged episode number is counted before the new episode is added, so a player with
        // two unlocked episodes logs 3.
        EventAnalysis.flurryController.Events(EventAnalysis._Content_Lock_Coins, new string[]
        {
            "episode",
            (Main.user.unlockedEpisodes.Count + 1).ToString()
        });
        Main.user.unlockedEpisodes.Add(this.currentEpisode);
        LocalStorage.Save();
        Map.Instance.BlowCoins();
        Map.Instance.UpdateEpisodes();
        Map.Instance.UpdateLevelChips();
        DialogManager.HideDialog (this);
    }

    private void ShowAskForHelp()
    {
        DialogManager.HideDialog (this);
        EventAnalysis.flurryController.Events(EventAnalysis._Content_Lock_Complete, new string[]
        {
            "episode",
            (Main.user.unlockedEpisodes.Count + 1).ToString()
        });
        SoundCollection.PlaySound("sound_click_button");
        if (Main.user.isLoggedOn)
        {
            AskForHelp.Instance.InitInfo(Booster.ITEM_OPEN_EPISODE);
        }
        else
        {
            AskFriendsNotConnect.Instance.InitInfo(Booster.ITEM_OPEN_EPISODE);
        }
    }

    public void UpdateLocalization()
    {
        this.tf_title.text = Localization.t("button_ask");
        this.tf_buttonEnter.text = Localization.t("button_ask");
        this.tf_buttonBuyIdle.text = Localization.t("button_buy");
    }

    private void Update()
    {
    }

    public void InitInfo()
    {
        SimpleTimer.RemoveTimer(UnlockMoreLevelsAskFriends.unlockMoreLevelsTimer);
        // Finds where the completed-level count sits in episodeEndLevels; e.g. if it matches index
        // 1, currentEpisode is 2, episodes[2] becomes the map's current episode and the friend ids
        // come from episodes[0]. The count must match an entry at index 1 or higher for these lookups
        // to stay in range.
        this.currentEpisode = Map.Instance.episodeEndLevels.IndexOf(Main.user.levelsHistory.Count) + 1;
        List<EpisodeUnlockItem> episodes = Map.Instance.episodes;
        Map.Instance.currentEpisode = episodes[this.currentEpisode];
        if (episodes[this.currentEpisode - 2].sids.Count > 0)
        {
            int num = 0;
            foreach (string sid in episodes[this.currentEpisode - 2].sids)
            {
                episodes[this.currentEpisode - 2].avatars[num].gameObject.SetActive(true);
                // Each friend id fills the next avatar slot in order.
                FacebookInterface.Instance.LoadImage(sid, this.avatars[num++]);
            }
        }
        Notifications.SetNotification(Notifications.Type.CONTENT_UNLOCKED, 1f);
        this.textFieldPrice.text = ShopGoods.GetItemPrice(Booster.ITEM_OPEN_EPISODE).ToString();

        DialogManager.ShowDialog (this);
    }

    public override void DestroyDialog()
    {
        GameEvents.OnLocalizationChanged -= UpdateLocalization;
        UnlockMoreLevelsAskFriends._instance = null;
        base.DestroyDialog();
    }
}
