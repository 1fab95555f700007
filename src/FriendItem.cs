/*
 * Shows one friend row with a tick toggle and a plus toggle that always shows the opposite; each
 * tick change adjusts AskForHelp's checked count and refreshes its buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendItem : MonoBehaviour
{
	public Toggle toggleTickIdle;
	public Toggle togglePlusIdle;
	public bool isActive = true;
	public string id;
	public Text tf_firstName;
	public Text tf_lastName;
	public Image icon;

	public RectTransform rect
	{
		get { return GetComponent<RectTransform>(); }
	}

	/// <summary>
	/// A new friend starts ticked: AskForHelp counts every friend as checked.
	/// </summary>
	void Awake()
	{
		// Set before the listener is added, so the initial tick does not change AskForHelp's
		// count.
		toggleTickIdle.isOn = true;
		togglePlusIdle.isOn = false;
		toggleTickIdle.onValueChanged.AddListener(OnTickChanged);
	}

	private void OnTickChanged(bool isOn)
	{
		togglePlusIdle.isOn = !isOn;
		AskForHelp.Instance.nChecked += isOn ? 1 : -1;
		AskForHelp.Instance.UpdateInteractable();
	}
}
