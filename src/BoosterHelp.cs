/*
 * A popup that explains boosters, kept as one instance found or created through Instance. Its
 * continue button closes it and opens LevelStart for the current level; its texts follow
 * localization changes until DestroyDialog unsubscribes and clears the instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterHelp : Dialog
{
	private static BoosterHelp _instance;

	public static BoosterHelp Instance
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
		// Set in Awake so Instance keeps this object even after base.Awake hides it, since
		// FindObjectOfType skips inactive objects.
		_instance = this;
		buttonContinue.onClick.AddListener(Continue);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_booster_help_title");
		tf_hint.text = Localization.t("popup_booster_help_hint");
		tf_buttonContinue.text = Localization.t("button_continue");
	}

	private void Continue()
	{
		SoundCollection.PlaySound("sound_click_button");
		DialogManager.HideDialog(this);
		LevelStart.Instance.InitInfo(Level.current.id);
	}

	public void InitInfo()
	{
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
