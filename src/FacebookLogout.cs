/*
 * Shows a dialog whose one button logs the player out of Facebook and hides the dialog; its texts
 * follow the current language, and InitInfo plays the click sound before showing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookLogout : Dialog
{
	private static FacebookLogout _instance;

	public static FacebookLogout Instance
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
	public Button buttonLogout;
	public Text tf_buttonLogout;

	public override void Awake()
	{
		_instance = this;
		buttonLogout.onClick.AddListener(Logout);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_facebook_logout_title");
		tf_hint.text = Localization.t("popup_facebook_logout_hint");
		tf_buttonLogout.text = Localization.t("button_logout");
	}

	/// <summary>
	/// FacebookInterface.Logout clears startGameCalled, the friend ids of every episode gate and
	/// isLoggedOn, and saves; the dialog hides only after that.
	/// </summary>
	private void Logout()
	{
		SoundCollection.PlaySound("sound_click_button");
		FacebookInterface.Instance.Logout();
		DialogManager.HideDialog(this);
	}

	public void InitInfo()
	{
		SoundCollection.PlaySound("sound_click_button");
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		// Dropping the language handler here keeps a destroyed dialog out of later language
		// changes, and the cleared _instance lets Instance call SetInstance again.
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
