/*
 * Plain data: a group id, a count, a list of item ids and a cost, with no logic.
 */
using System.Collections.Generic;

public class GoodsGroupEntity
{
	public int groupId;
	public int count;
	public List<int> items = new List<int>();
	public int cost;
}
