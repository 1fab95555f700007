/*
 * Shows a plain information dialog with a localized title and hint and no buttons of its own;
 * InitInfo plays the click sound and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Help : Dialog
{
	private static Help _instance;

	public static Help Instance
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

	public override void Awake()
	{
		_instance = this;
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_help_title");
		tf_hint.text = Localization.t("popup_help_hint");
	}

	public void InitInfo()
	{
		SoundCollection.PlaySound("sound_click_button");
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		// Unsubscribing before clearing the instance keeps a destroyed dialog from being refreshed
		// on a later language change.
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
