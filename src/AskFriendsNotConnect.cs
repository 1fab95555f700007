/*
 * Prompt shown when a help request needs Facebook and the player is not connected. InitInfo stores
 * the request type and shows the dialog. Connect sets a flag and starts the login. When the
 * controller reports a successful connection, the handler hides this dialog and opens AskForHelp
 * with the same request type. Until Connect is pressed, the flag stops a success event from
 * opening AskForHelp.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class AskFriendsNotConnect : Dialog
{
	private static AskFriendsNotConnect _instance;
	
	public static AskFriendsNotConnect Instance
	{
		get
		{
			if (_instance == null)
				SetInstance(out _instance);
			return _instance;
		}
	}
	
	public Image popupBG;
	public Image iconFB;
	public Text tf_title;

	public Image hintBG;
	public Text tf_hint;

	public Button buttonConnect;
	public Text tf_buttonConnect;

	public Image iconFBsmall;

	public Image boosterIconHolder;
	public Image icon;
	
	
	public override void Awake()
	{
		_instance = this;
		buttonClose = transform.FindChild("buttonClose").GetComponent<Button>();

		buttonConnect.onClick.AddListener(Connect);
		
		base.Awake();

		
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();

		FacebookController.onConnectSuccess += onConnectSuccess;
	}

	private void Connect()
	{


		needShowAsk = true;

		FacebookInterface.Instance.Login();
		
		SoundCollection.PlaySound("sound_click_button");
	}
	
	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("button_ask");
		tf_hint.text = Localization.t("hint_ask_friends_not_connect");
		tf_buttonConnect.text = Localization.t("button_connect");
	}

	private bool needShowAsk;
	
	public void onConnectSuccess()
	{
		// Set only by Connect, so a successful login started from another screen leaves this
		// dialog alone.
		if (needShowAsk)
		{
			DialogManager.HideDialog(this);
			AskForHelp.Instance.InitInfo(whatAsk);
		}
	}
	
	private void Update()
	{
	}
	
	private int whatAsk;
	
	public void InitInfo(int WhatAsk)
	{

		whatAsk = WhatAsk;

		DialogManager.ShowDialog(this);
	}
	
	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		// Both static events are unsubscribed so they no longer call into a destroyed dialog.
		FacebookController.onConnectSuccess -= onConnectSuccess;
		_instance = null;
		base.DestroyDialog();
	}
	
}
