/*
 * Lets the player pick boosters before a level: a click explains a block, offers a booster with
 * none left, or toggles it in LevelStart's selected boosters, with the tick shown while it is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelStartBoosterIcon : BoosterIcon
{
	private bool deactivated;
	private GameObject tick;

	void Awake()
	{
		tick = transform.FindChild("tick").gameObject;
		tick.SetActive(false);
	}

	/// <summary>
	/// Greys the icon; a click then explains why the booster is blocked.
	/// </summary>
	public void Deactivate()
	{
		deactivated = true;
		icon.color = new Color(0.4f, 0.4f, 0.4f);
	}

	protected override void OnClick()
	{
		SoundCollection.PlaySound("sound_click_button");
		if (deactivated)
		{
			// The first argument is true while fewer levels are played than the booster needs.
			BoosterBlocked.Instance.InitInfo(booster.levelNeed > Main.user.levelsHistory.Count, booster.levelNeed);
		}
		else if (booster.count == 0)
		{
			BoosterOffer.Instance.InitInfo(booster);
		}
		else if (LevelStart.Instance.selectedBoosters.Contains(booster))
		{
			LevelStart.Instance.selectedBoosters.Remove(booster);
			tick.SetActive(false);
		}
		else
		{
			LevelStart.Instance.selectedBoosters.Add(booster);
			tick.SetActive(true);
		}
	}
}
