using UnityEngine;
using UnityEngine.UI;

public class HighScoresVertical : Dialog
{
	private static HighScoresVertical _instance;

	public static HighScoresVertical Instance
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
		destroyable = false;
		animatedShow = false;
		base.Awake();

		GameEvents.OnLocalizationChanged += UpdateLocalization;
		UpdateLocalization();
	}

	public void UpdateLocalization()
	{
		tf_title.text = Localization.t("high_scores_title");
	}

	/// <summary>
	/// Refills the rows each time it is shown, so the list follows Level.current.
	/// </summary>
	public void Display(bool visible)
	{
		if (visible)
			HighScores.FillScores(itemsContainer.transform);
		gameObject.SetActive(visible);
	}

	/// <summary>
	/// Places the table under the owner's popup; size is already scaled.
	/// </summary>
	public void UpdatePosition(Vector3 position, Vector2 size, Vector2 sideImageSize)
	{
		transform.position = position - new Vector3(0, size.y, 0);
	}

	// The owner dialog lays the table out.
	public override void OnScreenSizeChanged()
	{
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
