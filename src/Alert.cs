/*
 * A modal network-error popup that is reused through a lazily created singleton. Awake copies its
 * child controls into static fields and subscribes to localization changes. ShowMessage fills in
 * the title and hint and shows the retry button only when a callback is passed. DestroyDialog
 * unsubscribes and clears the singleton, so the next Instance access creates a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Alert : Dialog {

	private static Alert _instance;

	public static Alert Instance
	{
		get
		{
			// SetInstance assigns _instance through its out parameter when nothing is cached;
			// Awake also sets it.
			if (_instance == null)
				SetInstance(out _instance);
			return _instance;
		}
	}

	public Image popupBG;
	public Text tf_retry;

	public static Button buttonRetryIdle;
	public static Text tf_hint, tf_title;

	public override void Awake()
	{
		_instance = this;
		buttonRetryIdle = transform.FindChild("buttonRetryIdle").GetComponent<Button>();
		buttonClose = transform.FindChild("buttonClose").GetComponent<Button>();
		tf_hint = transform.FindChild("tf_hint").GetComponent<Text>();
		tf_title = transform.FindChild("tf_title").GetComponent<Text>();

		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_retry.text = Localization.t("retry");
		tf_hint.text = Localization.t("hint_network_error");
		tf_title.text = Localization.t("title_network_error");
		SoundCollection.PlaySound("sound_click_button");
	}
	
	public void ShowMessage(string text, string title = "", UnityEngine.Events.UnityAction onRetry = null)
	{
		// An empty title falls back to the localized network-error heading.
		if (title == string.Empty)
		{
			title = Localization.t("title_network_error");
		}
		tf_hint.text = text;
		tf_title.text = title;

		buttonRetryIdle.gameObject.SetActive(onRetry != null);
		// Removing the old listeners first keeps the retry callback from an earlier call from
		// staying attached.
		buttonRetryIdle.onClick.RemoveAllListeners();
		buttonRetryIdle.onClick.AddListener(onRetry);
		DialogManager.ShowDialog(Instance);
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}

}
