/*
 * Shows the lost-level dialog. It sizes and positions itself next to one of two high-score panels,
 * the landscape or the portrait one, fills in the level's title, goal and score, and charges a
 * life each time it is shown. Initialize must run first: it wires the buttons and does the first
 * sizing. InitInfo activates the dialog before any layout code runs, because the high-score
 * display and OnScreenSizeChanged only act on an active object. Retry leads either to a booster
 * help dialog or to the level start dialog, depending on the lives left.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelFailed:Dialog
{
	/// <summary>
	/// Backing field for Instance; DestroyDialog clears it, so the next Instance access calls
	/// SetInstance again.
	/// </summary>
	private static LevelFailed _instance;
	public static LevelFailed Instance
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
    public Button buttonRetryIdle;
    
    public Text textFieldRetry;
    
    public Image hintBG;
    
    public Button buttonScoresTimeIdle;
    public Button buttonScoresIdle;
    public Button buttonIngradientsIdle;
    public Button buttonBlockersIdle;
    
    public Image targetBG;
    
    public Text tf_hint;
    public Text tf_target;
    public Text tf_scoreLabel;
    public Text tf_title;
    public Text tf_message;
    
    public Image sadly;
    /// <summary>
    /// Indexed by task id minus one, so its order in Initialize must match the task ids.
    /// </summary>
    public Button[] levelTypeIcons;
    
    //===================================================

    public override void Initialize ()
    {
        _instance = this;
        destroyable = false;
        
        buttonClose = gameObject.transform.FindChild("buttonClose").GetComponent<Button>();
        
        // Order fixes the task mapping: taskId 1 scores, 2 blockers, 3 ingredients, 4 scores with
        // time.
        levelTypeIcons = new Button[]{buttonScoresIdle, buttonBlockersIdle, buttonIngradientsIdle, buttonScoresTimeIdle};
        
        buttonRetryIdle.onClick.AddListener(OnTryAgain);
        // Both listeners run on one close click: the sound, then hiding the landscape high-score
        // panel.
        buttonClose.onClick.AddListener(ReturnToMap);
        buttonClose.onClick.AddListener(HideHighScores);
        for (int i = 0; i < levelTypeIcons.Length; i++)
        {
			levelTypeIcons[i].onClick.AddListener(delegate {LevelDescription.Instance.InitInfo();});
		}
		
        // Called here so scale and position exist before base.Initialize and before the first
        // InitInfo.
        Start();
        
        base.Initialize();
        
        GameEvents.OnLocalizationChanged += UpdateLocalization;
        UpdateLocalization();
    }

    public void UpdateLocalization()
    {
        tf_scoreLabel.text = Localization.t("level_failed_score");
        tf_message.text = Localization.t("level_failed_message");
        textFieldRetry.text = Localization.t("retry");
    }

    protected override void Start ()
    {
        base.Start();
        setScale();
        setCenterPos();
    }

    /// <summary>
    /// Fits the dialog plus its high-score panel into 90% of the screen. In landscape the panel
    /// sits beside the popup, so its width and 60% of the sadly image are added. In portrait half
    /// the vertical panel's height is added below. Example: a 1920x1080 screen with width 1600 and
    /// height 900 gives min(1.2·0.9, 1.2·0.9) = 1.08.
    /// </summary>
    protected override void setScale ()
    {
        Transform t = gameObject.transform.FindChild("popupBG");
        Image image = t.gameObject.GetComponent<Image>();
        
        int width, height;
        var isLandscape = Screen.width > Screen.height;
		if (isLandscape)
        {
            width = (int)popupBG.rectTransform.sizeDelta.x + HighScores.Instance.width + (int)(sadly.rectTransform.sizeDelta.x*0.6);
            height = (int)popupBG.rectTransform.sizeDelta.y;
        }
        else
        {
            width = (int)image.rectTransform.sizeDelta.x;
            height = (int)image.rectTransform.sizeDelta.y + (int)(HighScoresVertical.Instance.popupBG.rectTransform.sizeDelta.y/2);
        }
        
        
		float scalex = (float)Screen.width / (float)width;
		float scaley = (float)Screen.height / (float)height;
		float scale = Mathf.Min(scalex * 0.9f, scaley * 0.9f);

		RectTransform rt = gameObject.GetComponent<RectTransform>();
		rt.localScale = new Vector3(scale, scale, 1.0f);
    }
    
    /// <summary>
    /// Works in screen pixels, using the scale from setScale, so setScale must run first.
    /// </summary>
    protected override void setCenterPos()
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();

        rt.position = new Vector3(0,0,0);
        float scalex = rt.localScale.x;
        float scaley = rt.localScale.y;
        
        Transform t = gameObject.transform.FindChild("popupBG");
        Image image = t.gameObject.GetComponent<Image>();
        
        int x, y;
        bool isLandscape = Screen.width > Screen.height;
        if(isLandscape)
        {
            // In landscape the popup shifts left by half its width and half the high-score width.
            // It then shifts right by a quarter of the sadly width minus 56, plus 56, all scaled.
            x = (int) (Screen.width/2 - image.rectTransform.sizeDelta.x/2*scalex - HighScores.Instance.width/2*scalex)
                + (int) (((sadly.rectTransform.sizeDelta.x - 56)/4)*scalex + 56*scalex);
            y = (int) (Screen.height/2 + image.rectTransform.sizeDelta.y/2*scaley);
        }
        else
        {
            x = (int) (Screen.width/2 - image.rectTransform.sizeDelta.x/2*scalex);
            
            y = (int) (Screen.height/2 + image.rectTransform.sizeDelta.y*scaley/2 +
                       HighScoresVertical.Instance.popupBG.rectTransform.sizeDelta.y*scaley/4);
        }
        // Display toggles the landscape and portrait panels; the inactive dialog skips this so
        // hidden panels stay as they are.
        if (gameObject.activeSelf)
        {
            HighScores.Instance.Display(isLandscape);
            HighScoresVertical.Instance.Display(!isLandscape);
        }
        // The sadly image only fits beside the popup in landscape.
        sadly.gameObject.SetActive(isLandscape);
        rt.position = new Vector3(x, y, 0);
    }
    
    private void HideHighScores()
    {
        HighScores.Instance.HideThis();
    }
    
    public override void OnScreenSizeChanged()
    {
        if (gameObject.activeSelf)
        {
            setScale();
            setCenterPos();
            HighScores.Instance.UpdatePosition(popupBG.transform.position,
                                               new Vector2(popupBG.rectTransform.sizeDelta.x,
                                                           popupBG.rectTransform.sizeDelta.y)*0.9f,
                                               new Vector2(sadly.rectTransform.sizeDelta.x,
                                                           sadly.rectTransform.sizeDelta.y));
            HighScoresVertical.Instance.UpdatePosition(popupBG.transform.position,
                                                       new Vector2(popupBG.rectTransform.sizeDelta.x,
                                                                   popupBG.rectTransform.sizeDelta.y)*
                                                       transform.localScale.x,
                                                       new Vector2(0f,0f));
        }
    }

    internal void InitInfo()
    {
        Map.Instance.fromLevelCompleted = false;
        SoundCollection.PlayMusic("menu_music");
        SoundControl.playSound("sound_level_failed");
        StatusBar.Instance.ShowMap();
		gameObject.SetActive(true);

		// Hands the panel the popup position and a size at 90%, matching the factor used in
		// OnScreenSizeChanged.
		HighScores.Instance.InitInfo(this, popupBG.transform.position,
                                     new Vector2(popupBG.rectTransform.sizeDelta.x, popupBG.rectTransform.sizeDelta.y)*0.9f,
		                             new Vector2(sadly.rectTransform.sizeDelta.x, sadly.rectTransform.sizeDelta.y));
		// Each SetAsFirstSibling moves a panel to the front of the child list. HighScores ends
		// first, drawn behind the vertical panel and the popup.
		HighScoresVertical.Instance.transform.SetParent(transform);
		HighScoresVertical.Instance.transform.SetAsFirstSibling();
        HighScores.Instance.transform.SetParent(transform);
        HighScores.Instance.transform.SetAsFirstSibling();

        OnScreenSizeChanged();

		DialogManager.ShowDialog(this);

        for (int i = 0; i < levelTypeIcons.Length; i++)
			levelTypeIcons[i].gameObject.SetActive(false);
        // Only the icon for the current task stays visible; taskId must be 1 to 4 or the index is
        // out of range.
        levelTypeIcons[Level.current.taskId - 1].gameObject.SetActive(true);

        tf_target.text = Scores.current.ToString();
        tf_title.text = Localization.t("level_failed_title", new System.Object[]{Level.current.id});
        tf_hint.text = Localization.t("level_failed_ingame_task" + Level.current.taskId, new System.Object[]{Level.current.scoresStars[0]});
        
        Main.user.hasActiveSession = false;
        // Every showing costs one life, and the retry branch in OnTryAgain reads this lowered
        // count.
        Main.user.lives--;
        
        Map.Instance.UpdateLevelChips();

        EventAnalysis.LevelFailed(Level.current.id);
    }

    public void ReturnToMap()
    {
		SoundCollection.PlaySound("sound_click_button");
    }
    
    public void OnTryAgain()
    {
		SoundCollection.PlaySound("sound_click_button");
        HighScores.Instance.HideThis();
		DialogManager.HideDialog(this);
        // With exactly one life left, the booster help dialog opens instead of the level start.
        if ( Main.user.lives == 1 )
        {
            BoosterHelp.Instance.InitInfo();
        }
        else
        {
            LevelStart.Instance.InitInfo(Level.current.id);
        }
	}

    public override void DestroyDialog()
    {
        GameEvents.OnLocalizationChanged -= UpdateLocalization;
        // Both panels were reparented under this dialog in InitInfo, so they are destroyed with
        // it.
        HighScores.Instance.DestroyDialog();
        HighScoresVertical.Instance.DestroyDialog();
        _instance = null;
        base.DestroyDialog();
    }
}
