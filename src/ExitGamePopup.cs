/*
 * Shows a yes/no dialog that quits the application on Yes and closes itself on No, with texts that
 * follow the current language.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGamePopup : Dialog
{
	private static ExitGamePopup _instance;

	public static ExitGamePopup Instance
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
	public Button buttonYes;
	public Text tf_buttonYes;
	public Button buttonNo;
	public Text tf_buttonNo;

	public override void Awake()
	{
		// Registers itself and wires both buttons before base.Awake, then fills the texts once so
		// they are right before any language change is raised.
		_instance = this;
		buttonYes.onClick.AddListener(Quit);
		buttonNo.onClick.AddListener(OnBtnCloseClick);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_exit_game_title");
		tf_buttonYes.text = Localization.t("button_yes");
		tf_buttonNo.text = Localization.t("button_no");
	}

	private void Quit()
	{
		Application.Quit();
	}

	public void InitInfo()
	{
		DialogManager.ShowDialog(this);
	}

	public override void DestroyDialog()
	{
		// Unsubscribing keeps a destroyed dialog from being refreshed on the next language change,
		// and clearing _instance makes the next Instance read call SetInstance again.
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
