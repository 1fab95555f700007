using UnityEngine;

public class Cell : MonoBehaviour
{
	public int x, y;
	public bool isWhole;
	public CellGraphic graphic;

	/// <summary>
	/// A property, so no "ball" child is made for it before Awake: the board puts the balls in.
	/// </summary>
	public Ball ball { get; set; }

	internal Glass glass;

	public static Cell GetCell(int x, int y)
	{
		if (Globals.field == null || Globals.field.cells == null)
			return null;
		if (x < 0 || y < 0 || x >= GameConfig.FIELD_SIZE || y >= GameConfig.FIELD_SIZE)
			return null;
		return Globals.field.cells[x, y];
	}

	public static Cell GetCell(Vector2 position)
	{
		return GetCell((int)position.x, (int)position.y);
	}

	public static Ball GetBall(int x, int y)
	{
		Cell cell = GetCell(x, y);
		return cell == null ? null : cell.ball;
	}

	public static Ball GetBall(Vector2 position)
	{
		return GetBall((int)position.x, (int)position.y);
	}

	public static Glass GetGlass(int x, int y)
	{
		Cell cell = GetCell(x, y);
		return cell == null ? null : cell.glass;
	}
}

/// <summary>
/// The shadow pieces of a cell: "shadow" (the whole cell), "in0".."in3" (the edges of a lit cell:
/// left, right, up, down) and "out00", "out02", "out20", "out22" (the corners of a dark cell).
/// </summary>
public class CellGraphic : MonoBehaviour
{
	public bool shadowOn;

	public void SetShadow(bool visible)
	{
		shadowOn = visible;
		SetPart("shadow", visible);
		for (int side = 0; side < 4; side++)
			SetPart("in" + side, false);
		for (int row = 0; row <= 2; row += 2)
			for (int col = 0; col <= 2; col += 2)
				SetPart("out" + row + col, visible);
	}

	public void SetShadowCellOff()
	{
		shadowOn = false;
		SetPart("shadow", false);
		for (int side = 0; side < 4; side++)
			SetPart("in" + side, true);
		for (int row = 0; row <= 2; row += 2)
			for (int col = 0; col <= 2; col += 2)
				SetPart("out" + row + col, false);
	}

	public void SetShadowInOff(int side)
	{
		SetPart("in" + side, false);
	}

	public void SetShadowOutOff(int row, int col)
	{
		SetPart("out" + row + col, false);
	}

	private void SetPart(string name, bool visible)
	{
		transform.FindChild(name).gameObject.SetActive(visible);
	}
}
