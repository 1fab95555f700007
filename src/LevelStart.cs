/*
 * Runs the pre-level popup. InitInfo either fills it or, when the user has no lives, hands off to
 * GetMoreLives. Filling it means setting up the level, the stars and the booster icons, and
 * parenting both high score panels beneath this dialog. OnScreenSizeChanged then scales and places
 * the popup, using setScale and then setCenterPos, and resizes whichever high score panel suits
 * the screen orientation. Pressing Play rebuilds the field for Level.current and records
 * analytics. Boosters picked before play are activated once, when GameEvents.OnGameInitialized
 * fires.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelStart : Dialog
{
	const int BOOSTERS_IN_ROW = 3;

	public Image popupBG;
		
	public Button buttonPlay;

	public Text tfPlay, tfLevel, tfSelectboosters;
		
	public GameObject booster, boosters, boosterPrefab, star1, star2, star3;
	/// <summary>
	/// Filled in Awake from star1..star3, so SetStars relies on Awake having run.
	/// </summary>
	GameObject[] stars;
	static LevelStart _instance;
	internal static SimpleTimer nextLevelTimer;
	public bool buttonPlayClicked;
	public List<Booster> selectedBoosters = new List<Booster>();
	/// <summary>
	/// Created lazily through SetInstance if nothing has set _instance yet; Awake sets it, and
	/// DestroyDialog clears it so the next access builds a fresh one.
	/// </summary>
	public static LevelStart Instance
	{
		get
		{
			if (_instance == null)
				SetInstance<LevelStart>(out _instance);
			return _instance;
		}
	}

	public override void Awake()
	{
		_instance = this;
		destroyable = false;
		buttonClose = base.gameObject.transform.FindChild("buttonClose").gameObject.GetComponent<Button>();
		stars = new GameObject[] { star1, star2, star3 };
		buttonPlay.onClick.AddListener(OnButtonPlayClick);
		// These subscriptions are undone in DestroyDialog; a destroyed dialog left subscribed
		// would still receive the events.
		BoosterBlocked.Instance.Awake();
		buttonClose.onClick.AddListener(HideHighScores);
		GameEvents.OnGameInitialized += ActivateSelectedBoosters;
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
		base.Awake();
		// Start is called directly here instead of waiting for Unity to call it.
		Start();
	}					

	public void UpdateLocalization()
	{
		tfSelectboosters.text = Localization.t("popup_level_start_select_boosters");
		tfPlay.text = Localization.t("button_play");
	}

	protected override void setScale()
    {
        var popupBGTransform = base.gameObject.transform.FindChild("popupBG");
        var popupBGImage = popupBGTransform.gameObject.GetComponent<Image>();
        float width, height;

        // In landscape the high score table sits beside the popup, so its width is added. In
        // portrait the vertical table is stacked, so half of its height is added.
        if (Screen.width > Screen.height)
        {
            width = popupBGImage.rectTransform.sizeDelta.x + HighScores.Instance.width;
            height = popupBGImage.rectTransform.sizeDelta.y;
        }
        else
        {
            width = popupBGImage.rectTransform.sizeDelta.x;
            height = popupBGImage.rectTransform.sizeDelta.y + HighScoresVertical.Instance.popupBG.rectTransform.sizeDelta.y / 2;
        }

        // Fits the combined size into 90% of the screen on the tighter axis. For example, a
        // 1920x1080 screen with a 1200x600 combined size gives scaleX 1.6 and scaleY 1.8, so the
        // scale is 1.6 * 0.9 = 1.44.
        float scaleX = Screen.width / width;
        float scaleY = Screen.height / height;
        float newScale = (Mathf.Min(scaleX * 0.9f, scaleY * 0.9f));
        var popup = base.gameObject.GetComponent<RectTransform>();
        popup.localScale = new Vector3(newScale, newScale, 1);
    }

	protected override void setCenterPos()
    {
        // Uses the localScale that setScale just wrote, so setScale must run first.
        var popup = base.gameObject.GetComponent<RectTransform>();
        popup.position = new Vector3(0, 0, 0);
        var scaleX = popup.localScale.x;
        var scaleY = popup.localScale.y;
        int posX, posY;

        if (Screen.width > Screen.height)
        {
            // Shifts left by half the scaled table width, so that the popup and the table together
            // are centred horizontally.
            posX = 
                (int)(Screen.width / 2 - ((popupBG.rectTransform.sizeDelta.x / 2) * scaleX) - 
                (HighScores.Instance.width / 2 * scaleX));
            posY = 
                (int)(Screen.height / 2 + (popupBG.rectTransform.sizeDelta.y / 2) * scaleY);

            // Only a visible dialog switches which high score panel is shown.
            if (base.gameObject.activeSelf)
            {
                HighScores.Instance.Display(true);
                HighScoresVertical.Instance.Display(false);
            }
        }
        else
        {
            posX = (int)(Screen.width / 2 - ((popupBG.rectTransform.sizeDelta.x / 2) * scaleX));
            posY = 
                (int)(Screen.height / 2 + 
                (popupBG.rectTransform.sizeDelta.y * scaleY / 2) + 
                (HighScoresVertical.Instance.popupBG.rectTransform.sizeDelta.y * scaleY / 4));

            if (base.gameObject.activeSelf)
            {
            	HighScores.Instance.Display(false);
                HighScoresVertical.Instance.Display(true);
            }
        }

        base.gameObject.transform.position = new Vector3(posX, posY, 0);
    }

	void HideHighScores()
	{
		HighScores.Instance.HideThis();
	}

	/// <summary>
	/// The list is replaced after activation, so each selection is applied to one game only.
	/// </summary>
	void ActivateSelectedBoosters()
	{
		selectedBoosters.ForEach(boost => boost.activate());
		selectedBoosters = new List<Booster>();
	}

	public void InitInfo(int id)
	{
		Globals.EndLevel = 1;
		Globals.gameType = GameType.PreGame;
		SimpleTimer.RemoveTimer(nextLevelTimer);
		// Ids above LEVELS_COUNT return silently without showing anything. Game type and the timer
		// have already been changed by this point.
		if (id > GameConfig.LEVELS_COUNT)
		{
			return;
		}
		if (Main.user.lives > 0)
		{
			BoosterBlocked.Instance.Hide();
			Level.Initialize(id);
			tfLevel.text = Localization.t("level_number_title", id);
			// levelsHistory is zero-based. A count of at least id means this level has an entry.
			if (Main.user.levelsHistory.Count >= id)
			{
				SetStars(Level.GetStarsCount(Main.user.levelsHistory[id - 1], null));
            }
			else
			{
				SetStars(0);
			} 
			
			List<Booster> bList = Booster.GetUnlockedBoosters(Level.current.taskType, true);
			float boosterHeight = 110f;
			selectedBoosters = new List<Booster>();
			// Clears icons left over from an earlier opening so that they are not duplicated.
			foreach (Transform child in boosters.transform)
            {
                child.GetComponent<BoosterIcon>().DestroyObject();
            }
            for (int i = 0; i < bList.Count; i++)
            {
                GameObject bObject = Instantiate(boosterPrefab);
                bObject.transform.SetParent(boosters.transform);
                RectTransform rect = bObject.GetComponent<RectTransform>();
                LevelStartBoosterIcon item = bObject.GetComponent<LevelStartBoosterIcon>();
                Vector3 pos = new Vector3();
                // Layout uses a column step of 125 (110 + 15). Each full row gives x = -125, 0, 125
                // before the sign flip, which becomes 125, 0, -125. A last row that is not full is
                // centred on its own count: one icon at 0, two at -62.5 and 62.5 before the flip.
                if (i < bList.Count - bList.Count % BOOSTERS_IN_ROW)
                {
                    pos.x = (float)((boosterHeight + 15) * ((i % BOOSTERS_IN_ROW) - 1.5) + (boosterHeight + 15) / 2);
                }
                else
                {
                    pos.x = (boosterHeight + 15) * (i % BOOSTERS_IN_ROW - bList.Count % BOOSTERS_IN_ROW / 2f) + (boosterHeight + 15) / 2;
                }
                pos.x *= -1;
                // Row index i / 3 moves each row down by 110 from y = 55.
                pos.y = boosterHeight / 2 - i / BOOSTERS_IN_ROW * boosterHeight;
                rect.anchoredPosition = pos;
                rect.localScale = new Vector3(1, 1, 1);
                item.booster = bList[i];
                bObject.name = "Booster";
                bList[i].item = item;
                item.Initialize(true);
                // Icons stay visible but are deactivated when the booster isn't allowed for this
                // task type or needs more levels than the user's history holds.
                if (!bList[i].AllowedOnLevel(Level.current.taskType) || bList[i].levelNeed > Main.user.levelsHistory.Count)
                {
                    item.Deactivate();
                }
            }
			StatusBar.Instance.ShowMap();
			HighScores.Instance.InitInfo(this, this.popupBG.transform.position, new Vector2(this.popupBG.rectTransform.sizeDelta.x,
																						    this.popupBG.rectTransform.sizeDelta.y) * .9f, new Vector2(0, 0));
			HighScores.Instance.transform.SetParent(this.transform);
			HighScores.Instance.transform.SetAsFirstSibling();
			HighScoresVertical.Instance.transform.SetParent(this.transform);
			HighScoresVertical.Instance.transform.SetAsFirstSibling();
			base.gameObject.SetActive(true);
			OnScreenSizeChanged();
			DialogManager.ShowDialog(this);
		}
		else
		{
			GetMoreLives.Instance.InitInfo();
			EventAnalysis.flurryController.Events(EventAnalysis._NoLives, new string[] { "level", id.ToString() });
		}
	}

	public override void OnScreenSizeChanged()
	{
		if (gameObject.activeSelf)
        {
	    	setScale();
	        setCenterPos();
	        // The horizontal table gets 90% of the unscaled background size. The vertical one gets
	        // the size multiplied by this dialog's scale.
	        HighScores.Instance.UpdatePosition(popupBG.transform.position,
    			                               popupBG.rectTransform.sizeDelta * 0.9f,
                                               new Vector2(0, 0));

            HighScoresVertical.Instance.UpdatePosition(popupBG.transform.position,
			                                           popupBG.rectTransform.sizeDelta * transform.localScale.x,
                                                       new Vector2(0, 0));
        }
	}

	void OnButtonPlayClick()
	{
        Globals.ShowAnimation = true;
        Globals.gameType = GameType.InGame;
        LevelPreloaderAnimation.Instance.gameObject.SetActive(true);
        SoundCollection.PlaySound("sound_click_button");
		HighScores.Instance.HideThis();
		// The old field is destroyed before the dialog hides, and then the field is re-initialized
		// for the level set up in InitInfo.
		Globals.field.DestroyObject();
		DialogManager.HideDialog(Instance);
		Globals.field.Initialize(Level.current.id);
		EventAnalysis.flurryController.Events(EventAnalysis._Play_Level, new string[] { "level", Level.current.id.ToString() });
		// A PlayerPrefs flag per level id makes the unique-play event fire only the first time a
		// level is started on this device.
		if (!PlayerPrefs.HasKey("StartLevel_" + Level.current.id))
		{
			EventAnalysis.flurryController.Events(EventAnalysis._Unic_Play_Level, new string[] { "level", Level.current.id.ToString() });
			PlayerPrefs.SetInt("StartLevel_" + Level.current.id, 1);
		}
	}

	public void SetStars(int numOfStars)
	{
		// Negative values throw nothing; the loop simply doesn't run, so all stars stay hidden.
		if (numOfStars > 3)
		{
			throw new Exception("Number of stars can't be > 3. Now it = " + numOfStars);
		}
		Array.ForEach(stars, go => go.SetActive(false));
		for (int i = 0; i < numOfStars; ++i)
		{
			stars[i].SetActive(true);
		}
	}

	public override void Show()
	{
		base.Show();
		// Repositions after showing, because layout only runs while the object is active.
		OnScreenSizeChanged();
	}

	public override void DestroyDialog()
	{
		buttonPlay.onClick.RemoveListener(OnButtonPlayClick);
		buttonClose.onClick.RemoveListener(HideHighScores);
		GameEvents.OnGameInitialized -= ActivateSelectedBoosters;
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		// Both high score dialogs were parented under this one in InitInfo, so they are destroyed
		// along with it.
		HighScores.Instance.DestroyDialog();
		HighScoresVertical.Instance.DestroyDialog();
		base.DestroyDialog();
	}
}
