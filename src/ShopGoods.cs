/*
 * Parses the shop's item prices and booster bundles from a JSON object into static lists,
 * replacing any earlier ones, and looks prices up by item id.
 */
using System.Collections.Generic;

public class ShopItem
{
	public int id;
	public int cost;
}

public static class ShopGoods
{
	public static List<ShopItem> items = new List<ShopItem>();
	public static List<GoodsGroupEntity> groups = new List<GoodsGroupEntity>();

	/// <summary>
	/// Reads {"items":[{"id","cost"}...], "groups":[{"groupId","count","items":[ids],"cost"}...]}.
	/// </summary>
	public static void Initialize(JSONObject json)
	{
		items = new List<ShopItem>();
		foreach (JSONObject item in json["items"].list)
		{
			// Numbers arrive as JSON floats through .n and are cast to int, which drops any
			// fraction.
			items.Add(new ShopItem { id = (int)item["id"].n, cost = (int)item["cost"].n });
		}

		groups = new List<GoodsGroupEntity>();
		foreach (JSONObject group in json["groups"].list)
		{
			GoodsGroupEntity entity = new GoodsGroupEntity { groupId = (int)group["groupId"].n, count = (int)group["count"].n, cost = (int)group["cost"].n };
			foreach (JSONObject id in group["items"].list)
				entity.items.Add((int)id.n);
			groups.Add(entity);
		}
	}

	public static ShopItem GetItemById(int id)
	{
		// Find returns null for an unknown id, so GetItemPrice needs an id that Initialize has
		// read.
		return items.Find(x => x.id == id);
	}

	public static int GetItemPrice(int id)
	{
		return GetItemById(id).cost;
	}
}
