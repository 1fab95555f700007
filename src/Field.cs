/*
 * Builds and plays a square match-three board. Initialize fills FIELD_SIZE by FIELD_SIZE cells
 * with one ball each, and the press, enter and release callbacks from balls drive swaps. A swap
 * stays only if it makes a line of three; Cascade then removes lines, collects ingredients from
 * the bottom row, and drops and refills columns until nothing changes. Every step shares the cells
 * grid and Level.current, and the helpers index cells directly, so Initialize has to run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Field : MonoBehaviour
{
	/// <summary>
	/// Cell (x, y) sits at local (x*80, -y*80), so y grows downward on screen.
	/// </summary>
	const float CELL_SIZE = 80f;

	public GameObject foregroundShadow;
	/// <summary>
	/// When non-empty, only a swap whose two balls are both listed is accepted; empty allows any
	/// neighbour swap.
	/// </summary>
	public List<Ball> allowedSwitches = new List<Ball>();

	internal Cell[,] cells;
	/// <summary>
	/// The ball pressed last, kept until release or until the pointer enters another ball.
	/// </summary>
	private Ball selected;

	void Awake()
	{
		Globals.field = this;
		foregroundShadow.SetActive(false);
	}

	public void Initialize(int levelId)
	{
		if (cells != null)
			DestroyCells();

		Level.Initialize(levelId);
		// A tutorial level fixes the random seed, so its board and refills repeat on every play;
		// -1 means the level has no key.
		int key = Tutorial.GetKey(Level.current.id);
		if (key != -1)
			Random.seed = key;
		Scores.Initialize();
		Globals.endGameInitialized = false;
		Globals.state = State.PLAYING;
		allowedSwitches = new List<Ball>();

		int size = GameConfig.FIELD_SIZE;

		// Ingredients start in the top row, in random columns; those that do not fit come later
		// with the new balls.
		int[] topIngradients = new int[size];
		List<int> freeColumns = new List<int>();
		for (int x = 0; x < size; x++)
		{
			topIngradients[x] = -1;
			freeColumns.Add(x);
		}
		// Only generated boards get ingredients here. Example: ingradients {2, 1} on an 8-wide
		// board sends kind 0 to two random free columns and kind 1 to a third, each column used
		// once; once all columns are taken, the rest come later through IngradientToSpawn.
		if (Level.current.taskType == TaskManager.Type.COLLECT_ITEMS && Level.current.board == null)
		{
			for (int k = 0; k < Level.current.ingradients.Length; k++)
			{
				for (int n = 0; n < Level.current.ingradients[k] && freeColumns.Count > 0; n++)
				{
					int i = Random.Range(0, freeColumns.Count);
					topIngradients[freeColumns[i]] = k;
					freeColumns.RemoveAt(i);
				}
			}
		}

		cells = new Cell[size, size];
		for (int y = 0; y < size; y++)
		{
			for (int x = 0; x < size; x++)
			{
				GameObject obj = new GameObject(x + "_" + y);
				obj.transform.SetParent(transform);
				obj.transform.localPosition = new Vector3(x * CELL_SIZE, -y * CELL_SIZE, 0);
				Cell cell = obj.AddComponent<Cell>();
				cell.x = x;
				cell.y = y;
				cells[x, y] = cell;

				// Cells are made row by row, so StartColor only reads cells above and to the left,
				// which already exist. In a board string a digit gives that colour and 'f' or 'c'
				// gives ingredient 0 or 1; CreateBall sets any ingredient's colour to -1.
				if (y == 0 && topIngradients[x] >= 0)
					PutBall(cell, CreateBall(-1, topIngradients[x]));
				else if (Level.current.board != null)
					PutBall(cell, CreateBall(Level.current.board[y][x] - '0', "fc".IndexOf(Level.current.board[y][x])));
				else
					PutBall(cell, CreateBall(StartColor(x, y), -1));
			}
		}

		// Each listed position gets a Glass child on its cell; RemoveBalls destroys it when a line
		// removes that cell's ball.
		if (Level.current.glasses != null)
		{
			foreach (Vector2 position in Level.current.glasses)
			{
				Cell cell = Cell.GetCell(position);
				GameObject glass = new GameObject("glass");
				glass.transform.SetParent(cell.transform);
				cell.glass = glass.AddComponent<Glass>();
			}
		}

		TaskManager.Initialize();

		Main.user.hasActiveSession = true;
		LocalStorage.Save();

		StatusBar.Instance.HideMap();
		LevelPreloaderAnimation.Instance.gameObject.SetActive(false);
		GameEvents.OnGameInitialized();
		LevelStartAnimation.Instance.InitInfo();
	}

	public void DestroyObject()
	{
		// Clears the board and per-level input state but leaves Level and Scores as they are;
		// gameStarted false makes CanPlay reject input until it is set again.
		if (cells != null)
			DestroyCells();
		selected = null;
		allowedSwitches = new List<Ball>();
		if (BoosterLolipop.instance != null)
			BoosterLolipop.instance.isActive = false;

		if (TaskManager.currentTask != null)
			TaskManager.currentTask.DestroyObject();
		TaskManager.currentTask = null;

		SimpleTimer.RemoveLevelTimers();
		Globals.gameStarted = false;
	}

	private void DestroyCells()
	{
		foreach (Cell cell in cells)
			DestroyImmediate(cell.gameObject);
		cells = null;
	}

	/// <summary>
	/// A colour that makes no line of three with the two cells to the left or the two above.
	/// </summary>
	private int StartColor(int x, int y)
	{
		// At most two colours are skipped, so the list is never empty when colorsCount is at least
		// 3. Example: 4 colours with both left cells colour 2 picks one of 0, 1 or 3.
		List<int> colors = new List<int>();
		for (int c = 0; c < Level.current.colorsCount; c++)
		{
			if (x >= 2 && ColorAt(x - 1, y) == c && ColorAt(x - 2, y) == c)
				continue;
			if (y >= 2 && ColorAt(x, y - 1) == c && ColorAt(x, y - 2) == c)
				continue;
			colors.Add(c);
		}
		return colors[Random.Range(0, colors.Count)];
	}

	private int ColorAt(int x, int y)
	{
		// Returns -1 for an empty cell; ingredients also carry -1, so they never join a line.
		Ball ball = cells[x, y].ball;
		return ball == null ? -1 : ball.color;
	}

	private Ball CreateBall(int color, int ingradient)
	{
		GameObject obj = new GameObject("ball");
		Ball ball;
		if (ingradient == 0)
			ball = obj.AddComponent<BallFish>();
		else if (ingradient == 1)
			ball = obj.AddComponent<BallCoconut>();
		else
			ball = obj.AddComponent<Ball>();
		ball.color = ingradient >= 0 ? -1 : color;
		return ball;
	}

	private void PutBall(Cell cell, Ball ball)
	{
		// Keeps cell.ball, the ball's x and y and its parent in step, but does not empty the
		// ball's old cell; FallAndFill clears it and Swap overwrites it.
		cell.ball = ball;
		ball.x = cell.x;
		ball.y = cell.y;
		ball.transform.SetParent(cell.transform);
		ball.transform.localPosition = Vector3.zero;
	}

	private bool CanPlay()
	{
		// LevelFailedIngame (the Quit panel too) is modal.
		return Globals.gameStarted && !Globals.endGameInitialized && Globals.state == State.PLAYING && !Globals.tutorialTapStep
			&& FindObjectOfType<LevelFailedIngame>() == null;
	}

	internal void OnBallDown(Ball ball)
	{
		if (!CanPlay())
			return;
		// While the lollipop is armed, a press spends it on this ball instead of starting a drag.
		if (BoosterLolipop.instance != null && BoosterLolipop.instance.isActive)
		{
			BoosterLolipop.instance.Use(ball);
			return;
		}
		selected = ball;
	}

	internal void OnBallUp()
	{
		selected = null;
	}

	internal void OnBallEnter(Ball target)
	{
		Ball ball = selected;
		if (ball == null || ball == target || !CanPlay())
			return;
		// Cleared before the neighbour and allowed-swap checks, so a rejected drag needs a new
		// press.
		selected = null;

		int dx = ball.x - target.x;
		int dy = ball.y - target.y;
		// Only orthogonal neighbours give a squared distance of 1; a diagonal gives 2.
		if (dx * dx + dy * dy != 1)
			return;
		if (allowedSwitches.Count > 0 && !(allowedSwitches.Contains(ball) && allowedSwitches.Contains(target)))
			return;

		Swap(ball, target);

		// A swap that makes no line is undone at once and costs no move.
		if (FindMatches().Count == 0)
		{
			Swap(ball, target);
			return;
		}
		GameEvents.OnBallSwapEnd(ball, target);

		// The cascade finishes before the move is counted, so OnMoveEnd handlers see the settled
		// board and final score.
		Cascade();

		// Timed levels end by their timer, not by moves.
		if (!(TaskManager.currentTask is TaskReachScoreTime))
			Level.moves--;
		GameEvents.OnMoveEnd();
	}

	private void Swap(Ball a, Ball b)
	{
		Cell cellA = cells[a.x, a.y];
		Cell cellB = cells[b.x, b.y];
		PutBall(cellA, b);
		PutBall(cellB, a);
	}

	/// <summary>
	/// Removes one ball (the lollipop) and lets the board refill; no move is spent.
	/// </summary>
	internal void Blow(Ball ball)
	{
		RemoveBalls(new List<Ball> { ball });
		// The hole must be filled here, because Cascade only drops balls after a pass that removed
		// or collected something.
		FallAndFill();
		Cascade();
		GameEvents.OnMoveEnd();
	}

	private void Cascade()
	{
		// Each fill can form new lines or bring an ingredient to the bottom row, which starts
		// another pass; the loop ends after a pass that changes nothing.
		while (true)
		{
			List<Ball> matched = FindMatches();
			RemoveBalls(matched);
			bool collected = CollectIngradients();
			if (matched.Count == 0 && !collected)
				return;
			FallAndFill();
		}
	}

	private List<Ball> FindMatches()
	{
		List<Ball> result = new List<Ball>();
		int size = GameConfig.FIELD_SIZE;
		for (int y = 0; y < size; y++)
		{
			for (int x = 0; x < size; x++)
			{
				int color = ColorAt(x, y);
				if (color < 0)
					continue;
				// A run of four shows as two overlapping threes, and Contains keeps each ball
				// once: colours 1,1,1,1 at x=0..3 add balls 0,1,2 from x=0, then ball 3 from x=1.
				if (x + 2 < size && ColorAt(x + 1, y) == color && ColorAt(x + 2, y) == color)
					for (int i = 0; i < 3; i++)
						if (!result.Contains(cells[x + i, y].ball))
							result.Add(cells[x + i, y].ball);
				if (y + 2 < size && ColorAt(x, y + 1) == color && ColorAt(x, y + 2) == color)
					for (int i = 0; i < 3; i++)
						if (!result.Contains(cells[x, y + i].ball))
							result.Add(cells[x, y + i].ball);
			}
		}
		return result;
	}

	private void RemoveBalls(List<Ball> balls)
	{
		foreach (Ball ball in balls)
		{
			Cell cell = cells[ball.x, ball.y];
			// Raised while the ball is still on the board, so handlers can read it before it goes.
			GameEvents.OnBallRemoved(ball);
			if (cell.glass != null)
			{
				DestroyImmediate(cell.glass.gameObject);
				cell.glass = null;
			}
			cell.ball = null;
			DestroyBall(ball);
		}
		// Scores 60 per removed ball, so a line of three gives 180 and an L of five balls gives
		// 300.
		if (balls.Count > 0)
			Scores.current += 60 * balls.Count;
	}

	private bool CollectIngradients()
	{
		bool collected = false;
		int bottom = GameConfig.FIELD_SIZE - 1;
		for (int x = 0; x < GameConfig.FIELD_SIZE; x++)
		{
			Ball ball = cells[x, bottom].ball;
			if (ball == null || ball.ingradient < 0)
				continue;
			// The flags are true only while OnBallRemoved runs for this ball, letting handlers
			// tell a collected fish or coconut from a matched ball.
			BallFish.animationPlaying = ball is BallFish;
			BallCoconut.animationPlaying = ball is BallCoconut;
			// Lowers the level's remaining count for this kind; the emptied bottom cell is filled
			// by the next FallAndFill.
			Level.current.ingradients[ball.ingradient]--;
			GameEvents.OnBallRemoved(ball);
			cells[x, bottom].ball = null;
			DestroyBall(ball);
			BallFish.animationPlaying = false;
			BallCoconut.animationPlaying = false;
			collected = true;
		}
		return collected;
	}

	private void DestroyBall(Ball ball)
	{
		// Out of its cell at once, so the cell holds only its new ball until the end of the frame.
		ball.transform.SetParent(transform);
		Destroy(ball.gameObject);
	}

	/// <summary>
	/// Balls fall down (to larger y) into the holes, then new balls fill each column from the top.
	/// </summary>
	private void FallAndFill()
	{
		int size = GameConfig.FIELD_SIZE;
		for (int x = 0; x < size; x++)
		{
			// target is the lowest row still free, so balls keep their order as they fall.
			// Example, size 8 with balls at y=7 and y=5: y=7 stays, y=5 moves to 6, and rows 5 to
			// 0 get new balls.
			int target = size - 1;
			for (int y = size - 1; y >= 0; y--)
			{
				Ball ball = cells[x, y].ball;
				if (ball == null)
					continue;
				if (y != target)
				{
					cells[x, y].ball = null;
					PutBall(cells[x, target], ball);
				}
				target--;
			}
			for (int y = target; y >= 0; y--)
			{
				// Each new ball is placed before the next call, so CountIngradients already sees
				// it and no more of a kind spawns than are still missing.
				Ball ball = CreateBall(Random.Range(0, Level.current.colorsCount), IngradientToSpawn());
				PutBall(cells[x, y], ball);
				GameEvents.OnBallCreated(ball);
			}
		}
	}

	/// <summary>
	/// The kind of an ingredient the level still needs that is not on the board yet, or -1.
	/// </summary>
	private int IngradientToSpawn()
	{
		// Example: ingradients {1, 0} and no fish on the board returns 0; once a fish is placed, 1
		// > 1 fails and -1 is returned.
		if (Level.current.taskType != TaskManager.Type.COLLECT_ITEMS)
			return -1;
		for (int k = 0; k < Level.current.ingradients.Length; k++)
			if (Level.current.ingradients[k] > CountIngradients(k))
				return k;
		return -1;
	}

	internal int CountIngradients(int kind)
	{
		int count = 0;
		foreach (Cell cell in cells)
			if (cell.ball != null && cell.ball.ingradient == kind)
				count++;
		return count;
	}
}
