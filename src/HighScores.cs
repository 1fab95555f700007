using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighScores : Dialog
{
	private static HighScores _instance;

	public static HighScores Instance
	{
		get
		{
			if (_instance == null)
				SetInstance(out _instance);
			return _instance;
		}
	}

	public int width = 300;

	public Image popupBG;
	public Text tf_title;
	public Image itemsContainer;

	private Dialog owner;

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

	public void InitInfo(Dialog owner, Vector3 position, Vector2 size, Vector2 sideImageSize)
	{
		this.owner = owner;
		FillScores(itemsContainer.transform);
		UpdatePosition(position, size, sideImageSize);
	}

	/// <summary>
	/// Places the table to the right of the owner's popup.
	/// </summary>
	public void UpdatePosition(Vector3 position, Vector2 size, Vector2 sideImageSize)
	{
		float scale = owner != null ? owner.transform.localScale.x : 1;
		transform.position = position + new Vector3((size.x + sideImageSize.x * 0.6f) * scale, 0, 0);
	}

	public void Display(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public void HideThis()
	{
		gameObject.SetActive(false);
	}

	// The owner dialog lays the table out.
	public override void OnScreenSizeChanged()
	{
	}

	/// <summary>
	/// One row per score on Level.current, highest first: the player's best and every friend whose
	/// history reaches the level. Rows are children "score0", "score1"... of container, each with
	/// the Texts "tf_place", "tf_name" and "tf_score"; rows left over from a longer list are hidden.
	/// </summary>
	internal static void FillScores(Transform container)
	{
		int id = Level.current.id;
		List<KeyValuePair<string, long>> scores = new List<KeyValuePair<string, long>>();
		scores.Add(new KeyValuePair<string, long>(Localization.t("high_scores_you"), Main.user.levelsHistory.Count >= id ? Main.user.levelsHistory[id - 1] : 0));
		foreach (ServerEntity entity in ServerData.serverEntities)
		{
			if (entity.levelsHistory.Count < id)
				continue;
			FacebookEntity friend = FacebookInterface.Instance.friends.Find(f => f.Id == entity.sid);
			scores.Add(new KeyValuePair<string, long>(friend != null ? friend.FirstName : entity.sid, entity.levelsHistory[id - 1].scores));
		}
		scores.Sort((a, b) => b.Value.CompareTo(a.Value));

		foreach (Transform row in container)
			row.gameObject.SetActive(false);
		for (int i = 0; i < scores.Count; i++)
		{
			Transform row = container.FindChild("score" + i);
			row.gameObject.SetActive(true);
			row.localPosition = new Vector3(0, -i * 60, 0);
			row.FindChild("tf_place").GetComponent<Text>().text = (i + 1).ToString();
			row.FindChild("tf_name").GetComponent<Text>().text = scores[i].Key;
			row.FindChild("tf_score").GetComponent<Text>().text = scores[i].Value.ToString();
		}
	}

	public override void DestroyDialog()
	{
		GameEvents.OnLocalizationChanged -= UpdateLocalization;
		_instance = null;
		base.DestroyDialog();
	}
}
