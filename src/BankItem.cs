/*
 * A Bank pack row: Awake hides all its coin images and wires the child buttonBuy to Buy, which
 * plays a click and asks Payments for pack id - 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankItem : MonoBehaviour
{
	public Image[] coins = new Image[5];
	public int value;
	public float discount;
	public Text tf_count;
	public int tier;
	public float price;
	public Text tf_price;
	public int type;
	/// <summary>
	/// 1-based, set by Bank; pack id - 1 in Payments.coins.
	/// </summary>
	public int id;

	public RectTransform rect
	{
		get { return GetComponent<RectTransform>(); }
	}

	void Awake()
	{
		foreach (Image coin in coins)
			coin.gameObject.SetActive(false);
		transform.FindChild("buttonBuy").GetComponent<Button>().onClick.AddListener(Buy);
	}

	private void Buy()
	{
		SoundCollection.PlaySound("sound_click_button");
		// id is 1-based, so id 1 buys Payments pack 0.
		Payments.Instance.BuyCoins(id - 1);
	}
}
