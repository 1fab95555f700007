/*
 * Lets the player ask Facebook friends for help with either a life or an episode unlock. InitInfo
 * stores which request is being made, builds one FriendItem per friend the first time it runs, and
 * shows the dialog. Update re-filters the friends whenever the search text changes, and
 * ShowFriends lays out the matching items in two columns. Send joins the ticked, visible friends
 * into a comma-separated id string and sends it to the server and the Facebook notifier. It then
 * clears their ticks and logs an analytics event for the request type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class AskForHelp : Dialog
{
	private static AskForHelp _instance;
	
	public static AskForHelp Instance
	{
		get
		{
			if (_instance == null)
				SetInstance(out _instance);
			return _instance;
		}
	}
	
	public Image popupBG;

	public Button buttonSend;
	public Text tf_buttonSend;
	
	public Button buttonCheckAll;
	public Text tf_buttonCheckAll;
	
	public Text tf_title;
	
	public Image searchBG;
	public Text tf_search;
	public Text tf_search_placeholder;
	
	public ScrollRect scrollContainer;
	public Image itemsContainer;
	public GameObject friendItem;
	
	/// <summary>
	/// Every instantiated item, in friend-list order; each item's isActive flag marks whether it
	/// matches the current search.
	/// </summary>
	private List<FriendItem> friends = new List<FriendItem>();
	
	private bool initializedFriends;
	
	private string searchString;
	
	private List<string> idFriendsToSend = new List<string>();
	
	/// <summary>
	/// Booster item code passed to InitInfo; it picks the title and the analytics event, and Send
	/// forwards it to the server.
	/// </summary>
	private int whatAsk;
	private List<FriendItem> friendsToShow = new List<FriendItem>();

	/// <summary>
	/// Controls whether Send is interactable; InitializeFriends and ToggleCheckAll set it to the
	/// full friend count or to zero.
	/// </summary>
	public int nChecked;
	
	public override void Awake()
	{
		_instance = this;
		buttonClose = transform.FindChild("buttonClose").GetComponent<Button>();
		
		tf_title = transform.FindChild("tf_title").GetComponent<Text>();
		
		buttonSend.onClick.AddListener(Send);
		buttonCheckAll.onClick.AddListener(ToggleCheckAll);
		
		base.Awake();
		
		
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}
	
	private void Send()
	{
		SoundCollection.PlaySound("sound_click_button");

		// Each id is followed by a comma and the last character is trimmed afterwards, so ids 11
		// and 22 give "11,22," and then "11,22". An empty selection returns before the trim.
		string friendIds = "";
		int nIDs = 0;

		foreach (FriendItem friend in friends)
		{
			// Items hidden by the search are skipped even if they are ticked.
			if (friend.toggleTickIdle.isOn && friend.isActive)
			{
				friendIds += friend.id + ",";
				nIDs++;
				
				friend.toggleTickIdle.isOn = false;
			}
		}

		if (nIDs == 0)
			return;
		friendIds = friendIds.Remove (friendIds.Length - 1, 1);
		ServerAPI.SendNotified (ServerData.IgnoreResponse,  friendIds, 2, whatAsk, string.Empty, 0, string.Empty);
		FacebookInterface.Instance.SendNotifications (friendIds);
		
		idFriendsToSend.Clear();

		UpdateInteractable();

		if (whatAsk == Booster.ITEM_GIFT_LIFE)
		{
			EventAnalysis.flurryController.Events(EventAnalysis._Ask_life, new string[]{"level", (Main.user.levelsHistory.Count + 1).ToString (), "count", nIDs.ToString ()});
		}
		
		if (whatAsk == Booster.ITEM_OPEN_EPISODE)
		{
			EventAnalysis.flurryController.Events(EventAnalysis._Ask_unlock, new string[]{"level", (Main.user.levelsHistory.Count + 1).ToString (), "count", nIDs.ToString ()});
		}
	}

	private void ToggleCheckAll()
	{
		bool checkAll = false;

		// If any visible item is unticked, the action ticks every visible item; only when all of
		// them are already ticked does it untick them.
		foreach (FriendItem item in friends)
		{
			if (item.toggleTickIdle.isOn == false && item.isActive)
			{
				checkAll = true;
				break;
			}
		}
		
		foreach (FriendItem item in friends)
		{
			if (item.isActive)
			{
				// The plus and tick toggles are kept opposite to each other.
				item.togglePlusIdle.isOn = !checkAll;
				item.toggleTickIdle.isOn = checkAll;
			}

			nChecked = checkAll ? FacebookInterface.Instance.friends.Count : 0;
			
			
			UpdateInteractable();

		}
	}
	
	public void UpdateLocalization()
	{
		tf_search_placeholder.text = Localization.t("search_field_default");
		
		tf_buttonCheckAll.text = Localization.t("button_check_all");
		
		tf_buttonSend.text = Localization.t("popup_messages_button_send");
	}
	
	private void InitializeFriends()
	{
		foreach (FacebookEntity friend in FacebookInterface.Instance.friends)
		{
			// The template item is cloned at its own position and rotation, then reparented into
			// the container with the template's scale copied over.
			FriendItem friendItem = ((GameObject)Instantiate(this.friendItem.gameObject, this.friendItem.transform.position, this.friendItem.transform.rotation)).GetComponent<FriendItem>();
			friendItem.transform.parent = itemsContainer.transform;
			friendItem.transform.localScale = this.friendItem.transform.localScale;
			
			friendItem.tf_lastName.text = friend.LastName;
			friendItem.tf_firstName.text = friend.FirstName;
			
			friendItem.id = friend.Id;
			
			FacebookInterface.Instance.LoadImage(friendItem.id, friendItem.icon);
			
			friends.Add(friendItem);
		}

		// Starting with the full count leaves Send enabled when the dialog first opens.
		nChecked = FacebookInterface.Instance.friends.Count;

		initializedFriends = true;
	}
	
	private void ShowFriends()
	{
		int n = 0;
		foreach (FriendItem friend in friends)
		{
			if (friend.isActive)
			{
				// Item n goes in row n/2, two items per row, so the container grows with each row;
				// after the fifth item (n=4) the height is (4/2+1)*100+25 = 325.
				itemsContainer.rectTransform.sizeDelta = new Vector2(588, (n / 2 + 1) * 100 + 25);
				// Column comes from n%2: n=0 is shifted by x +10 and n=1 by x +220 from the
				// template, and each row is 100 lower.
				friend.rect.anchoredPosition = this.friendItem.GetComponent<RectTransform>().anchoredPosition - new Vector2(-10+n%2*-210, n/2*100);
				n++;
			}
			// Items that don't match are deactivated, not destroyed, so clearing the search brings
			// them back.
			friend.gameObject.SetActive(friend.isActive);
		}

		UpdateInteractable();
	}

	public void UpdateInteractable()
	{
		buttonSend.interactable = nChecked != 0;
	}
	
	public void InitInfo(int liveOrLevel)
	{
		whatAsk = liveOrLevel;
		
		tf_title.text = whatAsk == Booster.ITEM_GIFT_LIFE ? Localization.t("popup_ask_for_help_title_life") : Localization.t("popup_ask_for_help_title_episode");
		
		// Friend items are built once per dialog instance and reused on later calls.
		if (!initializedFriends)
		{
			InitializeFriends();
		}
		
		DialogManager.ShowDialog(this);
	}
	
	private void Update()
	{
		if (searchString != tf_search.text)
		{
			searchString = tf_search.text.ToLower();

			
			foreach (FriendItem item in friends)
			{

				// The match is a case-insensitive substring test on "first last", so "ann s"
				// matches Ann Smith.
				item.isActive = (item.tf_firstName.text.ToLower() + " " + item.tf_lastName.text.ToLower()).Contains(searchString);
			}

			ShowFriends();
		}
	}
	
	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
	
}
