using UnityEngine;
using UnityEngine.UI;

public class Messages : Dialog
{
	private static Messages _instance;

	public static Messages Instance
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
	public Text tf_empty;
	public Image itemsContainer;

	public override void Awake()
	{
		_instance = this;
		base.Awake();

		GameEvents.OnLocanizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("popup_messages_title");
		tf_empty.text = Localization.t("popup_messages_empty");
	}

	/// <summary>
	/// One row per message, named "message0", "message1"..., each with the Text "tf_text" and the
	/// Button "buttonAccept".
	/// </summary>
	public void InitInfo()
	{
		SoundCollection.PlaySound("sound_click_button");
		foreach (Transform row in itemsContainer.transform)
			Destroy(row.gameObject);

		for (int i = 0; i < ServerData.messageEntities.Count; i++)
		{
			MessageEntity message = ServerData.messageEntities[i];
			GameObject row = new GameObject("message" + i);
			row.transform.SetParent(itemsContainer.transform);
			row.transform.localPosition = new Vector3(0, -i * 80, 0);
			row.transform.FindChild("tf_text").GetComponent<Text>().text = GetText(message);
			Button buttonAccept = row.transform.FindChild("buttonAccept").GetComponent<Button>();
			buttonAccept.transform.FindChild("tf_buttonAccept").GetComponent<Text>().text = Localization.t("button_accept");
			buttonAccept.onClick.AddListener(() => Accept(message, row));
		}
		tf_empty.gameObject.SetActive(ServerData.messageEntities.Count == 0);

		DialogManager.ShowDialog(this);
	}

	private string GetText(MessageEntity message)
	{
		FacebookEntity friend = FacebookInterface.Instance.friends.Find(f => f.Id == message.sid);
		string name = friend != null ? friend.FirstName : message.sid;
		return Localization.t(message.item == Booster.ITEM_GIFT_LIFE ? "popup_messages_life" : "popup_messages_episode", name);
	}

	private void Accept(MessageEntity message, GameObject row)
	{
		SoundCollection.PlaySound("sound_click_button");
		ServerAPI.AcceptGift(OnGiftAccepted, message.id);
		ServerData.messageEntities.Remove(message);
		Destroy(row);
		if (message.item == Booster.ITEM_GIFT_LIFE)
			Main.user.lives++;
		Main.user.messages = ServerData.messageEntities.Count;
		tf_empty.gameObject.SetActive(ServerData.messageEntities.Count == 0);
	}

	private void OnGiftAccepted(JSONObject json)
	{}

	public override void DestroyDialog()
	{
		GameEvents.OnLocanizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
