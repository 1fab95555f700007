using UnityEngine;
using UnityEngine.UI;

public class BoosterIcon : MonoBehaviour
{
	public Booster booster;

	protected Button button;
	protected Image icon;
	protected Text tf_count;

	/// <summary>
	/// The icon is the child "icon", the count the child Text "tf_count", and the object's own
	/// Button uses the booster.
	/// </summary>
	public void Initialize(bool showCount = false)
	{
		icon = transform.FindChild("icon").GetComponent<Image>();
		tf_count = transform.FindChild("tf_count").GetComponent<Text>();
		tf_count.gameObject.SetActive(showCount);
		booster.SetIcon(icon);

		button = GetComponent<Button>();
		button.onClick.RemoveListener(OnClick);
		button.onClick.AddListener(OnClick);

		UpdateCount();
	}

	public void UpdateCount()
	{
		if (tf_count != null)
			tf_count.text = booster.count.ToString();
	}

	protected virtual void OnClick()
	{
		SoundCollection.PlaySound("sound_click_button");
		if (booster.count > 0)
			booster.activate();
		else
			BoosterOffer.Instance.InitInfo(booster);
	}

	public void DestroyObject()
	{
		Destroy(gameObject);
	}
}
