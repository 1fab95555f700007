/*
 * Shows the goal of the current level. It hides all four level-type icons and shows only the one
 * for Level.current.taskId. It fills the intro and description from taskId-based keys, passing the
 * first star score and the level time. Only the title follows localization changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelDescription : Dialog {

	public Image popupBG;
	public Text tfTitle, tfIntro, tfDescription;

	public Image typeBrakeGlasses;	
	public Image typeReachScoreTime;
	public Image typeReachScore;
	public Image typeCollectItems;

	public Image[] levelTypeIcons;

	static LevelDescription _instance;
	public static LevelDescription Instance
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
	
	public override void Awake () {
		_instance = this;
		// The popup background's Button serves as buttonClose.
		buttonClose = gameObject.transform.FindChild("popupBG").gameObject.GetComponent<Button> ();
		// Order maps taskId 1 to 4 onto index taskId-1: score, glasses, collect, score-with-time.
		// taskId 2 shows typeBrakeGlasses and reads "level_description2", and a taskId outside 1
		// to 4 indexes out of range.
		levelTypeIcons = new Image[4]{typeReachScore, typeBrakeGlasses, typeCollectItems, typeReachScoreTime};
		base.Awake();
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	void Update () {
	
	}

	public void InitInfo(){
		SoundCollection.PlaySound("sound_click_button");
		for(int i = 0; i < levelTypeIcons.Length; i++){
			levelTypeIcons[i].gameObject.SetActive(false);
		}
		tfIntro.text = Localization.t("level_description_intro" + Level.current.taskId);
		tfDescription.text = Localization.t("level_description" + Level.current.taskId, Level.current.scoresStars[0], Level.current.timeCount);
		levelTypeIcons[Level.current.taskId - 1].gameObject.SetActive(true);
		HighScores.Instance.HideThis();
		DialogManager.ShowDialog(this);
	}

	public void UpdateLocalization () {
		tfTitle.text = Localization.t("level_description_title");
	}

	public override void DestroyDialog(){
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
