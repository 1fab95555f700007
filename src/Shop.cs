/*
 * Shows the coin shop of booster bundles. InitInfo lays out and wires one row per ShopGoods group.
 * Buy takes the group's cost in coins and adds the group's count to each of its boosters, or opens
 * the Bank when the coins fall short. The instance subscribes to localization changes in Awake and
 * unsubscribes when the dialog is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop : Dialog
{
	private static Shop _instance;

	public static Shop Instance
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
		tf_title.text = Localization.t("popup_shop_title");
	}

	/// <summary>
	/// One row per goods group, named "group" + groupId, with the Texts "tf_desc" and "tf_price"
	/// and the Button "buttonBuy".
	/// </summary>
	public void InitInfo()
	{
		SoundCollection.PlaySound("sound_click_button");
		for (int i = 0; i < ShopGoods.groups.Count; i++)
		{
			GoodsGroupEntity group = ShopGoods.groups[i];
			Transform row = itemsContainer.transform.FindChild("group" + group.groupId);
			// Rows are placed in group order, 100 units apart, so the third group sits at y =
			// -200.
			row.localPosition = new Vector3(0, -i * 100, 0);
			// The count fills each of the three format slots that the text may use.
			row.FindChild("tf_desc").GetComponent<Text>().text = Localization.t("shop_group_desc" + group.groupId, group.count, group.count, group.count);
			row.FindChild("tf_price").GetComponent<Text>().text = group.cost.ToString();
			Button buttonBuy = row.FindChild("buttonBuy").GetComponent<Button>();
			buttonBuy.transform.FindChild("tf_buttonBuy").GetComponent<Text>().text = Localization.t("button_buy");
			// Clears the listener from the last opening, since the rows are reused and InitInfo
			// can run again.
			buttonBuy.onClick.RemoveAllListeners();
			buttonBuy.onClick.AddListener(() => Buy(group));
		}
		DialogManager.ShowDialog(this);
	}

	private void Buy(GoodsGroupEntity group)
	{
		SoundCollection.PlaySound("sound_click_button");
		if (Main.user.coins < group.cost)
		{
			Bank.Instance.InitInfo();
			return;
		}
		SoundControl.playSound("sound_buy");
		BoosterOffer.ChangeCoins(-group.cost);
		List<Booster> boosters = new List<Booster>();
		foreach (int id in group.items)
		{
			Booster booster = Array.Find(Booster.list, b => b.id == id);
			booster.count += group.count;
			booster.UpdateCount();
			boosters.Add(booster);
		}
		BoosterBought.Instance.InitInfo(boosters, group);
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
