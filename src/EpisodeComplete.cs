/*
 * A popup shown after the first win of an episode's last level, found or created through Instance;
 * its text follows localization and its continue button closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeComplete : Dialog
{
	private static EpisodeComplete _instance;

	public static EpisodeComplete Instance
	{
		get
		{
			if (_instance == null)
				SetInstance(out _instance);
			return _instance;
		}
	}

	public Image popupBG;
	public Text tf_title;
	public Text tf_hint;
	public Button buttonContinue;
	public Text tf_buttonContinue;

	public override void Awake()
	{
		_instance = this;
		buttonContinue.onClick.AddListener(OnBtnCloseClick);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_episode_complete_title");
		tf_buttonContinue.text = Localization.t("button_continue");
	}

	/// <summary>
	/// Shows only after the first win of an episode's last level.
	/// </summary>
	public void InitInfo()
	{
		// The episode number is the level's index in episodeEndLevels: a level at index 2 shows
		// episode 2, while index 0 and a level not in the list (-1) show nothing.
		int episode = Map.Instance.episodeEndLevels.IndexOf(Level.current.id);
		if (!Level.current.firstTime || episode < 1)
			return;
		tf_hint.text = Localization.t("popup_episode_complete_hint", episode);
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
