/*
 * A board ball that holds its colour, type and cell; mouse down, enter and up are passed to
 * Globals.field, which handles presses and drags.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
	public enum Type { SIMPLE, STRIPPED, WRAPPED }

	public int color;
	public Type type;
	public bool haveTime;
	public int x, y;
	public GameObject blowAnimation;

	/// <summary>
	/// -1 for a plain ball; the ingredient kind (0 fish, 1 coconut) otherwise.
	/// </summary>
	internal virtual int ingradient
	{
		get { return -1; }
	}

	protected void Awake()
	{
		// Turned on here because the mouse callbacks below only fire on an object with an enabled
		// collider.
		gameObject.GetComponent<BoxCollider2D>().enabled = true;
	}

	public Ball ChangeType(Type type, bool immediately)
	{
		this.type = type;
		return this;
	}

	protected void OnMouseDown()
	{
		Globals.field.OnBallDown(this);
	}

	protected void OnMouseEnter()
	{
		Globals.field.OnBallEnter(this);
	}

	protected void OnMouseUp()
	{
		Globals.field.OnBallUp();
	}
}
