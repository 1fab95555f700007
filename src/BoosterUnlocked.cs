/*
 * A popup announcing the booster the current level unlocks. InitInfo looks for a booster whose
 * levelNeed equals the level id and, only on the level's first completion, shows its icon and
 * localized title; the continue button closes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoosterUnlocked : Dialog
{
	private static BoosterUnlocked _instance;

	public static BoosterUnlocked Instance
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
	public Image icon;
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
		tf_title.text = Localization.t("popup_booster_unlocked_title");
		tf_buttonContinue.text = Localization.t("button_continue");
	}

	/// <summary>
	/// Shows only after the first win of the level that a booster needs.
	/// </summary>
	public void InitInfo()
	{
		// Level 5 finds BoosterAddMoves (levelNeed 5); a level that no booster needs returns
		// without showing anything.
		Booster booster = Array.Find(Booster.list, b => b.levelNeed == Level.current.id);
		if (!Level.current.firstTime || booster == null)
			return;
		booster.SetIcon(icon);
		tf_hint.text = Localization.t("popup_booster_unlocked_hint", booster.title);
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
