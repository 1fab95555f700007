/*
 * Shows the mid-level dialog when the player runs out of moves or time, or presses exit. The Quit
 * or OutOfMoves panel is chosen by the exit flag. InitInfo picks the booster to sell and shows its
 * price, which is multiplied by Globals.EndLevel. Buying optionally syncs coins with the server
 * first, then charges the coins, raises EndLevel (at most 3) and activates the booster. Ending the
 * game hands control to TaskManager.OnGiveUp.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelFailedIngame:Dialog
{
	private static LevelFailedIngame _instance;
	
	public static LevelFailedIngame Instance
	{
		get
		{
			if(_instance== null)
			{
				SetInstance(out _instance);
			}
			return _instance;
		}
	}
	
	public Image popupBG;
    private bool fromTimeBomb;
    private bool fromExitButton;
    /// <summary>
    /// The booster on sale; it stays null for the exit-button case, and OnBuyHandler then only
    /// resumes play.
    /// </summary>
    private Booster currentItem;

	public RectTransform rect;
	private GameObject quit;
	private GameObject outOfMoves;
	private Text tf_price;
	private Text tf_outOfMoves;
	public Button buttonBuy;

	/// <summary>
	/// Listeners are removed before they are added, so a second Awake does not double-fire the
	/// handlers. The Quit panel's Continue button also goes to OnBuyHandler.
	/// </summary>
	public override void Awake()
    {
        _instance = this;
        popupBG = gameObject.transform.FindChild("popupBG").gameObject.GetComponent<Image>();
		quit = transform.Find("Quit").gameObject;
		outOfMoves = transform.Find("OutOfMoves").gameObject;
		(quit.transform.Find("btnQuit").GetComponent<Button>()).onClick.RemoveAllListeners();
		(quit.transform.Find("btnContinue").GetComponent<Button>()).onClick.RemoveAllListeners();
		(quit.transform.Find("btnQuit").GetComponent<Button>()).onClick.AddListener(OnEndGameHandler);
		(quit.transform.Find("btnContinue").GetComponent<Button>()).onClick.AddListener(OnBuyHandler);
		buttonBuy = outOfMoves.transform.Find("btnPlay").GetComponent<Button>();
		(outOfMoves.transform.Find("btnQuit").GetComponent<Button>()).onClick.RemoveAllListeners();
		buttonBuy.onClick.RemoveAllListeners();
		(outOfMoves.transform.Find("btnQuit").GetComponent<Button>()).onClick.AddListener(OnEndGameHandler);
		buttonBuy.onClick.AddListener(OnBuyHandler);
		tf_price = outOfMoves.transform.Find("btnPlay/tf_btnPlayPrice").GetComponent<Text>();
		tf_outOfMoves = outOfMoves.transform.Find("tf_title").GetComponent<Text>();

		base.Awake();
		GameEvents.OnLocalizationChanged += UpdateLocalization;
        // Rescales on every screen size change; DestroyDialog removes this subscription.
        GameEvents.OnScreenSizeChanged += ChangeOrient;
		UpdateLocalization();
		ChangeOrient();

    }

	protected override void setCenterPos()
	{
		base.setCenterPos();
		// After the base positioning, the rect assigned in the editor is pinned onto its anchor.
		rect.anchoredPosition = Vector3.zero;
	}

	public void UpdateLocalization()
	{
		quit.transform.Find("tf_title").GetComponent<Text>().text = Localization.t("level_failed_ingame_aYouSure");
		quit.transform.Find("tf_hint").GetComponent<Text>().text = Localization.t("level_failed_ingame_loseLife");
		quit.transform.Find("btnContinue/tf_btnContinue").GetComponent<Text>().text = Localization.t("level_failed_ingame_btnContinue");
		quit.transform.Find("btnQuit/tf_btnQuit").GetComponent<Text>().text = Localization.t("level_failed_ingame_btnQuit");
		outOfMoves.transform.Find("btnQuit/tf_btnQuit").GetComponent<Text>().text = Localization.t("level_failed_ingame_btnQuit");
		outOfMoves.transform.Find("btnPlay/tf_btnPlay").GetComponent<Text>().text = Localization.t("level_failed_ingame_btnPlay");
	}

	private void ChangeOrient()
	{
		if (Screen.width > Screen.height)
		{
			// Landscape uses 90% of the fitting scale, portrait 110%.
			Resize(0.9f);
		}
		else
		{
			Resize(1.1f);
		}
	}

	/// <summary>
	/// Fits the popup background to the screen. Example: a 1080x1920 portrait screen with a 800x600
	/// popup gives min(1.35·1.1, 3.2·1.1) ≈ 1.485.
	/// </summary>
	private void Resize(float factor)
	{
	      Transform t = gameObject.transform.FindChild("popupBG");
	      RectTransform popupBGRect = t.gameObject.GetComponent<RectTransform>();
	      float width = popupBGRect.sizeDelta.x;
	      float height = popupBGRect.sizeDelta.y;
	 
	      float scalex = Screen.width / width;
	      float scaley = Screen.height / height;
	      float scale = Mathf.Min(scalex * factor, scaley * factor);
	      
	      RectTransform rt = gameObject.GetComponent<RectTransform>();
	      rt.localScale = new Vector3(scale, scale, 1.0f);
	}
	
	internal void InitInfo(bool fromExitButton = false, bool fromTimeBomb = false)
    {
        this.fromTimeBomb = fromTimeBomb;
        this.fromExitButton = fromExitButton;

		quit.gameObject.SetActive(fromExitButton);
		outOfMoves.gameObject.SetActive(!fromExitButton);		

		if (fromExitButton) {
			currentItem = null;
		} else {
			if (fromTimeBomb)
				currentItem = BoosterAddBombTime.instance;
			else 
			{
				// Timed-score levels sell extra time; all other task types sell extra moves.
				if (Level.current.taskType != TaskManager.Type.REACH_SCORE_TIME)
				{
					currentItem = BoosterAddMoves.instance;
					tf_outOfMoves.text = Localization.t("level_failed_ingame_outOfMoves");
				}
				else
				{
					currentItem = BoosterAddTime.instance;
					tf_outOfMoves.text = Localization.t("level_failed_ingame_outOfTime");
				}
			}
			// The price grows with each purchase in the level. With a base price of 10, EndLevel 1
			// shows 10, then 20, then a maximum of 30.
			tf_price.text = (ShopGoods.GetItemPrice(currentItem.id) * Globals.EndLevel).ToString();
		}

        bool complete = Scores.current >= Level.current.scoresStars[0];
        switch (Level.current.taskType)
        {
                
            case TaskManager.Type.REACH_SCORE:
                break;
            case TaskManager.Type.REACH_SCORE_TIME:
                // Quitting a timed level pauses its timer; Continue with no item resumes it in
                // OnBuyHandler.
                if (fromExitButton) {
					TaskReachScoreTime task = (TaskReachScoreTime)TaskManager.currentTask;
					task.timer.OnPause = true;
				}
                break;
            case TaskManager.Type.BLOW_ALL_GLASSES:
                complete = true;
                for (int i = 0; i < GameConfig.FIELD_SIZE; i++) 
                {
                    for (int j = 0; j < GameConfig.FIELD_SIZE; j++)
                    {
                        if (Cell.GetGlass(i, j) != null)
                        {   
                            complete = false;
                            break;
                        }
                    }
                    if (!complete)
                        break;
                }
                break;

            case TaskManager.Type.COLLECT_ITEMS:
                complete = true;
                for (int i = 0; i < Level.current.ingradients.Length; i++)
                {
                    if (Level.current.ingradients[i] > 0)
                    {
						complete = false;
                        break;
                    }
                }
                break;
        }
        DialogManager.ShowDialog(this);
    }
    
    private void OnEndGameHandler()
    {
		SoundCollection.PlaySound("sound_click_button");
        TaskManager.OnGiveUp();
        Globals.endGameInitialized = true;
        DialogManager.HideDialog(this);
    }
    
    private void OnBuyHandler()
    {
		SoundCollection.PlaySound("sound_click_button");
        //Try to purchase item using coins
        if ( currentItem == null )
        {
            if ( TaskManager.currentTask is TaskReachScoreTime )
            {
                TaskReachScoreTime task = (TaskReachScoreTime)TaskManager.currentTask;
                task.timer.OnPause = false;
            }
            DialogManager.HideDialog( this );
            return;
        }
		// When a last login id is set, the coin balance is synced first, and Pay only runs inside
		// the sync callback.
		if (Main.user.lastLoginId != string.Empty) {
			ServerAPI.SyncCoin (delegate(JSONObject json) {
				ServerData.StartGame (json);
				Pay (true);
			}
			);
		} else {
			Pay(false);
		}
    }

	private void Pay(bool server)
	{
		// Too few coins opens the bank dialog instead.
		if (Main.user.coins > ShopGoods.GetItemById(currentItem.id).cost * Globals.EndLevel)
		{
			// Disabled so repeated taps cannot buy twice; OnBoosterBought, OnBuyFail and Show turn
			// it back on.
			buttonBuy.interactable = false;
            BoosterOffer.Instance.currentBooster = currentItem;
			if (server) {
				// The server path sends the negative cost as a balance change. The local path
				// subtracts the coins directly.
				ServerAPI.SaveBalance (delegate(JSONObject obj) {
					ServerData.StartGame (obj);
				}, -Globals.EndLevel*ShopGoods.GetItemPrice(currentItem.id));
			} else {
				Main.user.coins -= Globals.EndLevel*ShopGoods.GetItemPrice(currentItem.id);
			}
			// The booster is granted right away, without waiting for the SaveBalance reply.
			OnBoosterBought ();
			if (Globals.EndLevel < 3)
				Globals.EndLevel++;
			// tf_price still holds the price before the increment above, so the event records what
			// was paid.
			EventAnalysis.flurryController.Events (EventAnalysis._PlayOn, new string[]{"level", Level.current.id.ToString(), "coin", tf_price.text, "reason", TaskManager.currentTask.ToString ()});
		}
		else
		{
            Bank.Instance.InitInfo();
		}
	}

    public void OnBuyFail()
    {
        buttonBuy.interactable = true;
    }

	public void OnBoosterBought()
	{
        // Adds one unit and uses it at once. Clearing endGameInitialized undoes the flag set by
        // OnEndGameHandler.
        currentItem.count++;
        currentItem.activate();
        buttonBuy.interactable = true;		
		Globals.endGameInitialized = false;
        DialogManager.HideDialog(this);
	}

	public override void Show()
	{
		base.Show();
		// Each showing re-enables buying, since Pay may have left the button disabled.
		buttonBuy.interactable = true;
	}
	
	public override void DestroyDialog()
    {
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
        GameEvents.OnScreenSizeChanged -= ChangeOrient;
        _instance = null;
        base.DestroyDialog();
    }

}
