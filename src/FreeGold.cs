/*
 * Shows a daily bonus dialog only once the delay of the DAILY_BONUS_RESTORED notification has
 * passed since the last bonus. Its button adds BONUS_COINS, stores the current time and saves, so
 * that notification and this dialog run on one timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeGold : Dialog
{
	public const int BONUS_COINS = 50;

	private static FreeGold _instance;

	public static FreeGold Instance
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
	public Button buttonTake;
	public Text tf_buttonTake;

	public override void Awake()
	{
		_instance = this;
		buttonTake.onClick.AddListener(Take);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_free_gold_title");
		tf_hint.text = Localization.t("popup_free_gold_hint", BONUS_COINS);
		tf_buttonTake.text = Localization.t("button_take");
	}

	/// <summary>
	/// The bonus is due once DAILY_BONUS_RESTORED's delay has passed since the last one.
	/// </summary>
	internal static bool IsDue()
	{
		// Example: with a delay of 100 seconds and a last bonus at time 1000, the bonus is due
		// from time 1100 on.
		return Main.GetUnixTime() - Main.user.lastBonusAddedTime >= Notifications.notificationsList[Notifications.Type.DAILY_BONUS_RESTORED].delaySeconds;
	}

	public void InitInfo()
	{
		if (!IsDue())
			return;
		DialogManager.ShowDialog(this);
	}

	private void Take()
	{
		SoundControl.playSound("sound_buy");
		BoosterOffer.ChangeCoins(BONUS_COINS);
		// Stored and saved right after the coins are added, so IsDue stays false until the delay
		// has run out again.
		Main.user.lastBonusAddedTime = Main.GetUnixTime();
		LocalStorage.Save();
		Map.Instance.checkDailyBonus();
		DialogManager.HideDialog(this);
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
