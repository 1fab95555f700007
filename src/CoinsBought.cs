using UnityEngine;
using UnityEngine.UI;

public class CoinsBought : MonoBehaviour
{
	public Text tf_title;
	public Text tf_count;
	public Button buttonOk;

	void Awake()
	{
		buttonOk.onClick.RemoveListener(Hide);
		buttonOk.onClick.AddListener(Hide);
	}

	/// <summary>
	/// Shows the coins of the bank pack at index (0-based).
	/// </summary>
	public void Show(int index)
	{
		tf_title.text = Localization.t("popup_coins_bought_title");
		tf_count.text = Bank.Instance.bankItems[index].value.ToString();
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
