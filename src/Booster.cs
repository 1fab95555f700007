using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Booster
{
	public const int ITEM_OPEN_EPISODE = 10, ITEM_GIFT_LIFE = 11, ITEM_3_EXTRA_MOVES = 2;

	public static Booster[] list;

	/// <summary>
	/// The shop item id.
	/// </summary>
	public int id;
	public int levelNeed;
	public BoosterIcon item;
	public BoosterIcon itemVertical;

	protected string titleKey;

	/// <summary>
	/// The place in list, which is also the place of the count in Main.user.boostersData.
	/// </summary>
	private int index;

	public string title
	{
		get { return Localization.t(titleKey); }
	}

	public int count
	{
		get { return BoostersData()[index]; }
		set { BoostersData()[index] = value; }
	}

	/// <summary>
	/// Read through Main.user each time, since the user can be replaced.
	/// </summary>
	private List<int> BoostersData()
	{
		List<int> data = Main.user.boostersData;
		while (data.Count <= index)
			data.Add(0);
		return data;
	}

	public static void Initialize()
	{
		BoosterLolipop.instance = new BoosterLolipop();
		BoosterAddMoves.instance = new BoosterAddMoves();
		BoosterAddTime.instance = new BoosterAddTime();
		BoosterAddBombTime.instance = new BoosterAddBombTime();

		list = new Booster[] { BoosterLolipop.instance, BoosterAddMoves.instance, BoosterAddTime.instance, BoosterAddBombTime.instance };
		for (int i = 0; i < list.Length; i++)
			list[i].index = i;
	}

	public static List<Booster> GetUnlockedBoosters(TaskManager.Type taskType, bool all = false)
	{
		List<Booster> result = new List<Booster>();
		foreach (Booster booster in list)
		{
			if (all || (booster.levelNeed <= Main.user.levelsHistory.Count && booster.AllowedOnLevel(taskType)))
				result.Add(booster);
		}
		return result;
	}

	public virtual bool AllowedOnLevel(TaskManager.Type taskType)
	{
		return true;
	}

	/// <summary>
	/// Spends one; the subclasses then do their part.
	/// </summary>
	public virtual void activate()
	{
		count--;
		UpdateCount();
	}

	public void SetIcon(Image image)
	{
		image.sprite = Resources.Load<Sprite>("Boosters/booster" + id);
	}

	public void UpdateCount()
	{
		if (item != null)
			item.UpdateCount();
		if (itemVertical != null)
			itemVertical.UpdateCount();
		LocalStorage.Save();
	}
}
