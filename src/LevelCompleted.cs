/*
 * Drives the popup shown after a level is won. InitInfo plays the sounds and shows the score and
 * animated stars. It keeps one best score per level in the user's levelsHistory and saves it
 * locally, and also to the server when a login exists. It then places the high-score panels under
 * the popup and shows the dialog. setScale fits the popup to the screen and setCenterPos positions
 * it, and both run again on screen size changes. Close and Next both return to the map;
 * fromNextButton records which one was used, and OnHide raises EndGameDialogClosed once per
 * InitInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class LevelCompleted : Dialog {
	
	public Image popupBG, funny;
	public Button buttonNextIdle;
	public Text textFieldNext;
	public Image targetBG;
	public Text textFieldTarget;
	public Text textFieldTitle;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public Text textFieldScoreLabel;
	public List<Dialog> dialogsToClose = new List<Dialog>();
	private GameObject[] stars;
	/// <summary>
	/// InitInfo resets this to false and only the Next button sets it to true.
	/// </summary>
	internal static bool fromNextButton;

	private static LevelCompleted _instance = null;
	/// <summary>
	/// Falls back to SetInstance when Awake has not yet stored this object, and DestroyDialog
	/// clears it again.
	/// </summary>
	public static LevelCompleted Instance
	{
		get
		{
			if(_instance == null)
			{
				SetInstance(out _instance);
			}
			return _instance;
		}
	}

	public override void Awake(){
		_instance = this;
		buttonClose = gameObject.transform.FindChild("buttonClose").GetComponent<Button>();
		buttonClose.onClick.AddListener(OnBtnCloseClick);
		// Index i holds the star shown for i+1 stars, which SetStars relies on.
		stars = new GameObject[3]{star1, star2, star3};
		buttonNextIdle.onClick.AddListener(OnButtonNextClick);
		base.Awake();
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	protected override void Start() {
		base.Start();
		setScale();
		setCenterPos();
	}

	/// <summary>
	/// The fitted size is popupBG plus the HighScores width plus 60% of funny in landscape, or the
	/// background plus half the vertical high-score popup in portrait. The scale is the smaller
	/// screen ratio times 0.9. For example, a 1920x1080 screen with a 2000x800 size gives 0.96 and
	/// 1.35, so the scale is 0.864.
	/// </summary>
	protected override void setScale() {

		Transform popupBGTransform = gameObject.transform.FindChild("popupBG");
		Image popupBGImage = popupBGTransform.gameObject.GetComponent<Image>();
		
		int width = 0, height = 0;
		
		bool isLandscape = Screen.width > Screen.height;
		if(isLandscape){
			width = (int)popupBG.rectTransform.sizeDelta.x + HighScores.Instance.width + (int)(funny.rectTransform.sizeDelta.x * .6);
			height = (int)popupBG.rectTransform.sizeDelta.y;
		}else{
			width = (int)popupBGImage.rectTransform.sizeDelta.x;
			height = (int)popupBGImage.rectTransform.sizeDelta.y + (int) HighScoresVertical.Instance.popupBG.rectTransform.sizeDelta.y / 2;
		}
			
		
		float scaleX = Screen.width / (float)width;
		float scaleY = Screen.height / (float)height;
		
		float minScale = Mathf.Min (scaleX * 0.9f, scaleY * 0.9f);
		
		RectTransform rect = gameObject.GetComponent<RectTransform> ();
		rect.localScale = new Vector3 (minScale, minScale, 1);
	}
	
	/// <summary>
	/// X is the screen centre minus half the scaled background width, and Y is the centre plus half
	/// its scaled height. In landscape X also moves left by half the high-score width and right by
	/// part of funny's width; in portrait Y moves up by a quarter of the vertical high-score popup
	/// height.
	/// </summary>
	protected override void setCenterPos() {
		RectTransform rect = gameObject.GetComponent<RectTransform>();
		rect.position = new Vector3(0, 0, 0);
		
		float scaleX = rect.localScale.x;
		float scaleY = rect.localScale.y;
		
		Transform popupBGTransform = gameObject.transform.FindChild("popupBG");
		Image popupBGImage = popupBGTransform.gameObject.GetComponent<Image>();
		int posX, posY;

		bool isLandscape = Screen.width > Screen.height;
		if(isLandscape){
			posX = (int) (Screen.width / 2 - (popupBGImage.rectTransform.sizeDelta.x / 2f * scaleX) - HighScores.Instance.width / 2 * scaleX) + (int)((funny.rectTransform.sizeDelta.x - 56f) / 4f * scaleX + 56f * scaleX);
			posY = (int) (Screen.height / 2 + popupBGImage.rectTransform.sizeDelta.y / 2f * scaleY);
		}else{
			posX = (int) (Screen.width / 2 - popupBGImage.rectTransform.sizeDelta.x / 2f * scaleX);
			posY = (int) (Screen.height / 2 + popupBGImage.rectTransform.sizeDelta.y * scaleY / 2f + HighScoresVertical.Instance.popupBG.rectTransform.sizeDelta.y * scaleY / 4f);
		}

		// Only the panel that matches the orientation is displayed: the horizontal one in
		// landscape and the vertical one in portrait.
		if(gameObject.activeSelf){
			HighScores.Instance.Display(isLandscape);
			HighScoresVertical.Instance.Display(!isLandscape);
		}

		funny.gameObject.SetActive(isLandscape);
		rect.position = new Vector3(posX, posY, 0);
	}
	
	private void HideHighScores(){
		SoundCollection.PlaySound("sound_click_button");
		HighScores.Instance.HideThis();
	}

	public void UpdateLocalization () {
			textFieldTitle.text = Localization.t("popup_level_completed_title");
			textFieldScoreLabel.text = Localization.t("popup_level_completed_score_title");
			textFieldNext.text = Localization.t("button_next");
	}

	internal override void OnBtnCloseClick() {
		SoundCollection.PlaySound("sound_click_button");
		HighScores.Instance.HideThis();
		StatusBar.Instance.ShowMap();
		DialogManager.HideDialog(this);
	}

	void Update () {
	
	}
	
	internal void InitInfo(){
		Map.Instance.fromLevelCompleted = true;
		fromNextButton = false;
		SoundControl.playSound("sound_level_complete");

		SoundCollection.PlayMusic("menu_music");
		
		textFieldTarget.text = Scores.current.ToString();
		SetStars(Level.GetStarsCount(Scores.current));
		// levelsHistory holds one best score per level in id order, at index id-1. With 4 entries,
		// level 5 counts as a first time and appends its score, while level 3 replaces index 2
		// only if the new score is higher.
		Level.current.firstTime = Main.user.levelsHistory.Count < Level.current.id;
			// This entry lets OnHide raise EndGameDialogClosed exactly once for this showing.
			dialogsToClose.Add(this);
		
		BoosterUnlocked.Instance.InitInfo();
		FreeGold.Instance.InitInfo();
		EpisodeComplete.Instance.InitInfo();
		
		if(Level.current.firstTime){
			Main.user.levelsHistory.Add(Scores.current);
		}else{
			if(Main.user.levelsHistory[Level.current.id-1] < Scores.current)
				Main.user.levelsHistory[Level.current.id-1] = Scores.current;
		}

		Main.user.hasActiveSession = false;
		
		gameObject.SetActive(true);
		HighScores.Instance.InitInfo(this, popupBG.transform.position, new Vector2(popupBG.rectTransform.sizeDelta.x, popupBG.rectTransform.sizeDelta.y), new Vector2(funny.rectTransform.sizeDelta.x, funny.rectTransform.sizeDelta.y));
		// Each panel is reparented and then moved to first sibling, so UI draw order puts it
		// behind the popup; the horizontal panel ends up first.
		HighScoresVertical.Instance.transform.SetParent(transform);
		HighScoresVertical.Instance.transform.SetAsFirstSibling();

		HighScores.Instance.transform.SetParent(transform);
		HighScores.Instance.transform.SetAsFirstSibling();

		// Runs after SetActive(true) because OnScreenSizeChanged only lays out an active popup.
		OnScreenSizeChanged ();
		DialogManager.ShowDialog(this);
		Map.Instance.SetFocus(Level.current.id);
		Map.Instance.UpdateEpisodes();
		
		Debug.Log (FB.IsLoggedIn);
		// Progress goes to the server only with a login and a working connection, as a
		// comma-joined list such as [1200, 3400] becoming "1200,3400".
		if (FB.IsLoggedIn || Main.user.lastLoginId != string.Empty) {
			if(FacebookInterface.Instance.facebookController.IsConnectionToServerOk()){
				string levels = string.Join(",", Array.ConvertAll<long, string>(Main.user.levelsHistory.ToArray(), delegate(long lvl) {
					return lvl.ToString();
				}));
				ServerAPI.SaveLevelProgress(OnLevelsSyncronized, 1, levels);
			}
		}

		// The local save always runs, whether or not the server sync did.
		LocalStorage.Save();
	}
	
	private void OnLevelsSyncronized(JSONObject obj)
	{}

	private void OnButtonNextClick(){
		SoundCollection.PlaySound("sound_click_button");
		HighScores.Instance.HideThis();
		StatusBar.Instance.ShowMap();
		// The flag is set before hiding, so it is already true when the dialog closes.
		fromNextButton = true;
		DialogManager.HideDialog(this);
	}

	public void ShowNextLevel(int levelId){
		LevelStart.Instance.InitInfo(levelId);
	}
	
	/// <summary>
	/// Hides every star and then shows star i after 0.75*i seconds, so three stars appear at 0,
	/// 0.75 and 1.5 s with "_1star" to "_3star" sounds. starID gives each callback its own index,
	/// because the shared loop variable would have moved on. numOfStars must not exceed 3.
	/// </summary>
	public void SetStars (int numOfStars) {
		Array.ForEach(stars, (go) => { go.SetActive(false); } );
		
		for(var i = 0; i < numOfStars; i++){
			int starID = i;
			stars[i].gameObject.SetActive(false);
			SimpleTimer.SetTimeout (()=>{
				stars[starID].gameObject.SetActive(true);
				stars[starID].GetComponent<Animator>().SetTrigger("play");
				SoundControl.playSound("sound_level_complete_" + (starID + 1) + "star");
			}, 0.75f * starID);
		}
	}

	/// <summary>
	/// The membership check keeps repeated hides from raising EndGameDialogClosed more than once.
	/// </summary>
	public override void OnHide(){
		if(dialogsToClose.Contains(this)){
			dialogsToClose.Remove(this);
			GameEvents.EndGameDialogClosed();
		}
	}

	public override void OnScreenSizeChanged () {
		if(gameObject.activeSelf){
			setScale();
			setCenterPos();
			HighScores.Instance.UpdatePosition(popupBG.transform.position, new Vector2(popupBG.rectTransform.sizeDelta.x, popupBG.rectTransform.sizeDelta.y), new Vector2(funny.rectTransform.sizeDelta.x, funny.rectTransform.sizeDelta.y));
			HighScoresVertical.Instance.UpdatePosition(popupBG.transform.position, new Vector2(popupBG.rectTransform.sizeDelta.x, popupBG.rectTransform.sizeDelta.y), new Vector2(funny.rectTransform.sizeDelta.x, funny.rectTransform.sizeDelta.y));
		}
	}

	/// <summary>
	/// Destroys the high-score panels reparented under this popup and clears _instance, so Instance
	/// looks the dialog up again.
	/// </summary>
	public override void DestroyDialog(){
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
        GameEvents.OnScreenSizeChanged -= this.OnScreenSizeChanged;
		HighScores.Instance.DestroyDialog();
		HighScoresVertical.Instance.DestroyDialog();
		_instance = null;
		base.DestroyDialog();
	}
}
