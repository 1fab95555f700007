using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Messages : Dialog
{
	private static Messages _instance;

	/// <summary>
	/// A message of this type asks for the item (AskForHelp sends it); the others give it.
	/// </summary>
	private const int TYPE_REQUEST = 2;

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

		GameEvents.OnLocalizationChanged += UpdateLocalization;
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
			buttonAccept.transform.FindChild("tf_buttonAccept").GetComponent<Text>().text = Localization.t(message.type == TYPE_REQUEST ? "popup_messages_button_send" : "button_accept");
			buttonAccept.onClick.AddListener(() => Accept(message, row));
		}
		tf_empty.gameObject.SetActive(ServerData.messageEntities.Count == 0);

		DialogManager.ShowDialog(this);
	}

	private string GetText(MessageEntity message)
	{
		FacebookEntity friend = FacebookInterface.Instance.friends.Find(f => f.Id == message.sid);
		string name = friend != null ? friend.FirstName : message.sid;
		string item = message.item == Booster.ITEM_GIFT_LIFE ? "life" : "episode";
		return Localization.t((message.type == TYPE_REQUEST ? "popup_messages_ask_" : "popup_messages_") + item, name);
	}

	/// <summary>
	/// Accepting a request sends the item to the asker: the server turns it into a gift.
	/// </summary>
	private void Accept(MessageEntity message, GameObject row)
	{
		SoundCollection.PlaySound("sound_click_button");
		ServerAPI.AcceptGift(OnGiftAccepted, message.id);
		ServerData.messageEntities.Remove(message);
		Destroy(row);
		if (message.type != TYPE_REQUEST && message.item == Booster.ITEM_GIFT_LIFE)
			Main.user.lives++;
		Main.user.messages = ServerData.messageEntities.Count;
		tf_empty.gameObject.SetActive(ServerData.messageEntities.Count == 0);
	}

	/// <summary>
	/// Takes the episodes from the answer as ServerData.StartGame does, so a gift of an episode
	/// unlocks it.
	/// </summary>
	private void OnGiftAccepted(JSONObject json)
	{
		List<int> episodes = new List<int>();
		for (int i = 0; i < (int)json["game"]["episode"].n - 1; i++)
			episodes.Add(i + 2);
		if (Main.user.unlockedEpisodes.Count < episodes.Count)
			Main.user.unlockedEpisodes = episodes;
		LocalStorage.Save();
		Map.Instance.UpdateEpisodes();
		Map.Instance.UpdateLevelChips();
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
