/*
 * A dialog that sells one booster for coins. InitInfo fills in the title, price and icon and shows
 * it; Buy passes that booster's id to BuyBoosterById, which either takes the coins, adds one to
 * the booster and shows BoosterBought, or opens the Bank when coins fall short. ChangeCoins moves
 * the user's balance and, for a logged-in user, also sends the change to the server.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoosterOffer : Dialog
{
	private static BoosterOffer _instance;

	public static BoosterOffer Instance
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
	public Text tf_price;
	public Image icon;
	public Button buttonBuy;
	public Text tf_buttonBuy;

	public Booster currentBooster;

	public override void Awake()
	{
		_instance = this;
		buttonBuy.onClick.AddListener(Buy);
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_buttonBuy.text = Localization.t("button_buy");
	}

	public void InitInfo(Booster booster)
	{
		SoundCollection.PlaySound("sound_click_button");
		currentBooster = booster;
		tf_title.text = booster.title;
		tf_price.text = ShopGoods.GetItemPrice(booster.id).ToString();
		booster.SetIcon(icon);
		DialogManager.ShowDialog(this);
	}

	private void Buy()
	{
		SoundCollection.PlaySound("sound_click_button");
		BuyBoosterById(currentBooster.id, OnBought, null);
	}

	private void OnBought()
	{
		DialogManager.HideDialog(this);
	}

	/// <summary>
	/// Pays the item's price in coins and, for a booster, adds one to it. Too few coins opens the
	/// Bank instead.
	/// </summary>
	public void BuyBoosterById(int id, Action onDone, Action onFail)
	{
		int price = ShopGoods.GetItemPrice(id);
		// Exactly enough coins is enough: 50 coins buy a 50-coin item and leave 0.
		if (Main.user.coins >= price)
		{
			SoundControl.playSound("sound_buy");
			ChangeCoins(-price);
			// An id with no booster in list is still paid for, but no count goes up.
			Booster booster = Array.Find(Booster.list, b => b.id == id);
			if (booster != null)
			{
				booster.count++;
				booster.UpdateCount();
				BoosterBought.Instance.InitInfo(booster);
			}
			if (onDone != null)
				onDone();
		}
		else
		{
			Bank.Instance.InitInfo();
			if (onFail != null)
				onFail();
		}
	}

	/// <summary>
	/// Changes the balance; with a login the server gets the new balance too, as Bank does.
	/// </summary>
	internal static void ChangeCoins(int delta)
	{
		if (Main.user.lastLoginId != string.Empty)
		{
			// The delta is passed, not the new total, and the local balance changes at once
			// without waiting for the reply.
			ServerAPI.SaveBalance(delegate(JSONObject json) { ServerData.BuyItemRespond(json); }, delta);
		}
		Main.user.coins += delta;
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
