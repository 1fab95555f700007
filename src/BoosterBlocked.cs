/*
 * Standalone popup, not a Dialog, that explains why a booster can't be used; it is shown and
 * hidden by toggling its GameObject. InitInfo records the locking level, or 0 when the booster is
 * not locked. UpdateLocalization uses that value to rebuild the same hint after a language change.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BoosterBlocked : MonoBehaviour
{
	private static BoosterBlocked _instance;
	
	public static BoosterBlocked Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public Image popupBG;
	public Text tf_hint;
	
	public Button buttonClose;
	public Text tf_title;

	private int lockedLevelID;
	
	public void Awake()
	{
		_instance = this;

		buttonClose.onClick.AddListener(Hide);

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	void OnDestroy()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void InitInfo(bool locked, int levelID)
	{
		// Because 0 means "not locked", a level id of 0 is always shown with the unlocked hint
		// after relocalization.
		lockedLevelID = locked ? levelID : 0;
		if (locked)
		{
			tf_hint.text = Localization.t("boosterBlocked_hint_locked", levelID);
		}
		else
		{
			tf_hint.text = Localization.t("boosterBlocked_hint");
		}

		gameObject.SetActive(true);
	}

	public void UpdateLocalization()
	{

		tf_title.text = Localization.t("boosterBlocked_title");
		tf_hint.text = lockedLevelID > 0 ? Localization.t("boosterBlocked_hint_locked", lockedLevelID) : Localization.t("boosterBlocked_hint");

	}
}
