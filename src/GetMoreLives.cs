/*
 * Shows a dialog that asks friends for a life: its button hides it and opens AskForHelp when the
 * player is logged on, or AskFriendsNotConnect otherwise, both for the gift-life item.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetMoreLives : Dialog
{
	private static GetMoreLives _instance;

	public static GetMoreLives Instance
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
	public Button buttonAsk;
	public Text tf_buttonAsk;

	public override void Awake()
	{
		_instance = this;
		buttonAsk.onClick.AddListener(Ask);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_get_more_lives_title");
		tf_hint.text = Localization.t("popup_get_more_lives_hint");
		tf_buttonAsk.text = Localization.t("button_ask");
	}

	private void Ask()
	{
		SoundCollection.PlaySound("sound_click_button");
		DialogManager.HideDialog(this);
		// The choice follows the saved login flag, which FacebookController sets on login and
		// FacebookInterface.Logout clears.
		if (Main.user.isLoggedOn)
			AskForHelp.Instance.InitInfo(Booster.ITEM_GIFT_LIFE);
		else
			AskFriendsNotConnect.Instance.InitInfo(Booster.ITEM_GIFT_LIFE);
	}

	public void InitInfo()
	{
		SoundCollection.PlaySound("sound_click_button");
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		// Unsubscribing keeps a destroyed dialog from being refreshed on a later language change;
		// clearing _instance makes Instance call SetInstance again.
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
