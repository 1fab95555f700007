/*
 * Confirmation dialog that shows up to three bought boosters. Awake finds each holder and its icon
 * child by name. One InitInfo overload shows a shop group with a localized description; the other
 * shows a single booster with its count and title. Both hide every holder first, enable only the
 * ones they fill, and then show the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using System.Collections.Generic;

public class BoosterBought : Dialog
{
	private static BoosterBought _instance;
	
	public static BoosterBought Instance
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
	public Button buttonContinue;
	public Text tf_buttonContinue;

	public Image[] boosterHolders = new Image[3];
	public Image[] icons          = new Image[3];
	
	public override void Awake()
	{
		_instance = this;
		buttonClose = transform.FindChild("buttonClose").GetComponent<Button>();

		boosterHolders[0] = transform.FindChild("boosterHolder1").GetComponent<Image>();
		icons[0]          = boosterHolders[0].gameObject.transform.FindChild("icon").GetComponent<Image>();

		boosterHolders[1] = transform.FindChild("boosterHolder2").GetComponent<Image>();
		icons[1]          = boosterHolders[1].gameObject.transform.FindChild("icon").GetComponent<Image>();

		boosterHolders[2] = transform.FindChild("boosterHolder3").GetComponent<Image>();
		icons[2]          = boosterHolders[2].gameObject.transform.FindChild("icon").GetComponent<Image>();
		
		
		// Close only plays the click sound; Continue also gets the base class's OnBtnCloseClick.
		buttonClose.onClick.AddListener(Close);
		buttonContinue.onClick.AddListener(Close);

		buttonContinue.onClick.AddListener(OnBtnCloseClick);
		base.Awake();
		
		
		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}
	
	private void Close()
	{
		SoundCollection.PlaySound("sound_click_button");
	}
	
	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("title_booster_bought");
		tf_buttonContinue.text = Localization.t("button_continue");
	}
	
	
	void Update()
	{
		
	}
	
	public void InitInfo(List<Booster> boosters, GoodsGroupEntity group)
	{
		// The key is built from the group id, so group 2 reads shop_group_desc2, and the count is
		// passed three times to fill the key's placeholders.
		tf_hint.text = Localization.t("shop_group_desc" + group.groupId, group.count, group.count, group.count);

		foreach (Image holder in boosterHolders)
		{
			holder.gameObject.SetActive(false);
		}

		// Expects at most three boosters, one per holder and icon.
		for (int i = 0; i < boosters.Count; i ++)
		{
			boosterHolders[i].gameObject.SetActive(true);
			boosters[i].SetIcon(icons[i]);
		}

		DialogManager.ShowDialog(this);
		
	}

	public void InitInfo(Booster booster)
	{
		foreach (Image holder in boosterHolders)
		{
			holder.gameObject.SetActive(false);
		}

		booster.SetIcon(icons[0]);
		boosterHolders[0].gameObject.SetActive(true);


		// A count of 1 or less shows just the title; a count of 3 gives "3 " followed by the
		// title.
		if (booster.count > 1)
		{
			tf_hint.text = booster.count + " " + booster.title;
		}
		else
		{
			tf_hint.text = booster.title;
		}
		DialogManager.ShowDialog(this);
		
	}
	
	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
	
}
