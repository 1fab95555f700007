using UnityEngine;
using UnityEngine.UI;

public class IngradientTargetItem : MonoBehaviour
{
	public Vector3 defaultPosition;

	public Image icon;
	public Text tf_count;

	private int index = -1;

	void Awake()
	{
		defaultPosition = GetComponent<RectTransform>().anchoredPosition;
		GameEvents.OnMoveEnd += UpdateCount;
	}

	/// <summary>
	/// Shows ingredient i of Level.current (0 fish, 1 coconut); hidden when the level needs none.
	/// </summary>
	public void Initialize(int i)
	{
		index = i;
		icon.sprite = Resources.Load<Sprite>("ingradient" + (i + 1));
		gameObject.SetActive(Level.current.ingradients[i] > 0);
		UpdateCount();
	}

	private void UpdateCount()
	{
		if (index >= 0)
			tf_count.text = Level.current.ingradients[index].ToString();
	}

	void OnDestroy()
	{
		GameEvents.OnMoveEnd -= UpdateCount;
	}
}
