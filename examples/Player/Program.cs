// Host example (the engine's part of starting the game): the frame loop, typed commands and the screen print.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Target frame length of 1/30 s, about 33.3 ms, so Frame paces the engine at about 30 steps a
	/// second.
	/// </summary>
	const double FRAME_TIME = 1.0 / 30;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// Clock time in seconds of the last engine step; Frame measures each delta from it.
	/// </summary>
	static double lastFrame;
	/// <summary>
	/// The real stdout, captured before Console.SetOut redirects the console, so only Say and Print
	/// reach it.
	/// </summary>
	static TextWriter screen;

	public static int Main(string[] args)
	{
		// stdout is the screen only: everything else written to the console goes to stderr.
		screen = Console.Out;
		Console.SetOut(Console.Error);

		Screen.SetResolution(1136, 640, false);
		GameScene.Build();

		ConcurrentQueue<string> input = new ConcurrentQueue<string>();
		// Reads stdin on its own thread so the main loop keeps stepping frames while no command
		// waits; a null is queued at end of input so the loop can stop.
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				input.Enqueue(line);
			input.Enqueue(null);
		});
		// Background, so a ReadLine still blocking does not keep the process alive once Main
		// returns.
		reader.IsBackground = true;
		reader.Start();

		// Timing starts here so the first step's delta leaves out the time spent building the
		// scene.
		lastFrame = clock.Elapsed.TotalSeconds;
		// Runs 0.1 s before the first print so the new objects have had their first frames.
		Run(0.1);
		Print(null, null);
		while (!Engine.QuitRequested)
		{
			string line;
			// With no command waiting, one frame is stepped; commands are handled between frames,
			// one per pass.
			if (!input.TryDequeue(out line))
			{
				Frame();
				continue;
			}
			// null is the reader thread's end-of-input mark.
			if (line == null || line.Trim() == "quit")
				break;
			Command(line.Trim());
		}
		return 0;
	}

	static void Frame()
	{
		// Sleeps out the rest of the frame slot: with lastFrame 2.000 and now 2.010, wait is about
		// 0.0233 s. A step that overran gets no sleep.
		double wait = lastFrame + FRAME_TIME - clock.Elapsed.TotalSeconds;
		if (wait > 0)
			Thread.Sleep(TimeSpan.FromSeconds(wait));
		double now = clock.Elapsed.TotalSeconds;
		// The engine gets the real elapsed time, not FRAME_TIME, so a slow frame is made up in one
		// larger step.
		Engine.Step((float)(now - lastFrame));
		lastFrame = now;
	}

	static void Run(double seconds)
	{
		double end = clock.Elapsed.TotalSeconds + seconds;
		// Stops early when the engine asks to quit; with seconds at or below zero no frame runs.
		while (clock.Elapsed.TotalSeconds < end && !Engine.QuitRequested)
			Frame();
	}

	static void Command(string line)
	{
		// Empty entries are dropped so repeated spaces don't shift the arguments.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		GameObject a = null, b = null;
		int width, height;
		float seconds;
		KeyCode key;
		switch (words[0])
		{
			case "click":
				if (!Find(words, 1, out a)) return;
				Engine.Click(a);
				break;
			case "drag":
				if (!Find(words, 1, out a) || !Find(words, 2, out b)) return;
				Engine.Drag(a, b);
				break;
			case "type":
				if (!Find(words, 1, out a)) return;
				// At most three parts, so the typed text keeps its own spaces: "type Name a b"
				// sets "a b".
				string[] parts = line.Split(' ', 3);
				a.GetComponent<Text>().text = parts.Length > 2 ? parts[2] : "";
				break;
			case "key":
				// Key names are KeyCode member names, matched case-insensitively.
				if (words.Length < 2 || !Enum.TryParse(words[1], true, out key)) { Say("unknown key: " + (words.Length < 2 ? "" : words[1])); return; }
				Engine.KeyDown(key);
				break;
			case "wait":
				// Invariant culture, so "0.5" parses the same whatever the machine's locale.
				if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { Say("usage: wait SECONDS"); return; }
				Run(seconds);
				break;
			case "screen":
				if (words.Length < 3 || !int.TryParse(words[1], out width) || !int.TryParse(words[2], out height)) { Say("usage: screen WIDTH HEIGHT"); return; }
				Screen.SetResolution(width, height, false);
				break;
			case "pause":
			case "resume":
				// "pause" passes true, "resume" false.
				Engine.ApplicationPause(words[0] == "pause");
				break;
			case "show":
				// With a name, only that object's subtree is printed, labelled with the name as
				// typed; no frames are run afterwards.
				if (words.Length > 1 && !Find(words, 1, out a)) return;
				Print(a, words.Length > 1 ? words[1] : null);
				return;
			default:
				Say("unknown command: " + words[0]);
				return;
		}
		// After each acting command, 0.1 s of frames run so its effects show, then the whole
		// screen is printed.
		Run(0.1);
		Print(null, null);
	}

	static bool Find(string[] words, int i, out GameObject found)
	{
		// A missing argument and an unfound object are both reported as "no such object".
		found = words.Length > i ? Engine.Find(words[i]) : null;
		if (found == null)
			Say("no such object: " + (words.Length > i ? words[i] : ""));
		return found != null;
	}

	// Names for a list of siblings: the second and later of one name get "#2", "#3"...
	static List<string> Names(List<GameObject> siblings)
	{
		Dictionary<string, int> seen = new Dictionary<string, int>();
		List<string> names = new List<string>();
		foreach (GameObject go in siblings)
		{
			// Counts each name as it comes: siblings A, B, A give "A", "B", "A#2".
			int n = seen.GetValueOrDefault(go.name) + 1;
			seen[go.name] = n;
			names.Add(n == 1 ? go.name : go.name + "#" + n);
		}
		return names;
	}

	static void Say(string text)
	{
		screen.WriteLine(text);
	}

	// The screen: its size, every active object with a text, a button or a toggle, then the board.
	static void Print(GameObject under, string path)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("screen ").Append(Screen.width).Append('x').Append(Screen.height).AppendLine();
		// Built once per print, so Walk does dictionary lookups; for an object with two components
		// of one type, the last one found is kept.
		Dictionary<GameObject, Text> texts = Index<Text>();
		Dictionary<GameObject, Button> buttons = Index<Button>();
		Dictionary<GameObject, Toggle> toggles = Index<Toggle>();
		if (under != null)
			Walk(under, path, sb, texts, buttons, toggles);
		else
		{
			// names[i] belongs to Roots[i], since Names keeps the list's order.
			List<string> names = Names(Engine.Roots);
			for (int i = 0; i < names.Count; i++)
				Walk(Engine.Roots[i], names[i], sb, texts, buttons, toggles);
			Board(sb);
		}
		screen.WriteLine(sb.ToString());
	}

	static Dictionary<GameObject, T> Index<T>() where T : Component
	{
		Dictionary<GameObject, T> index = new Dictionary<GameObject, T>();
		foreach (T c in UnityEngine.Object.FindObjectsOfType<T>())
			index[c.gameObject] = c;
		return index;
	}

	static void Walk(GameObject go, string path, StringBuilder sb, Dictionary<GameObject, Text> texts,
		Dictionary<GameObject, Button> buttons, Dictionary<GameObject, Toggle> toggles)
	{
		// An inactive object and its whole subtree are skipped.
		if (!go.activeInHierarchy)
			return;
		Text text;
		Button button;
		Toggle toggle;
		// An empty text counts as none, so an empty label alone prints no line.
		bool hasText = texts.TryGetValue(go, out text) && !string.IsNullOrEmpty(text.text);
		bool hasButton = buttons.TryGetValue(go, out button);
		bool hasToggle = toggles.TryGetValue(go, out toggle);
		// A score marker's lit star, which has no text.
		bool isStar = go.name == "star";
		if (hasText || hasButton || hasToggle || isStar)
		{
			sb.Append(path);
			if (isStar)
				sb.Append(" [star]");
			if (hasButton)
				sb.Append(button.interactable ? " [button]" : " [button, not interactable]");
			if (hasToggle)
				sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
			if (hasText)
				sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			sb.AppendLine();
		}
		// Children are walked even when the parent printed nothing, so paths run through plain
		// containers.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in go.transform)
			children.Add(child.gameObject);
		List<string> names = Names(children);
		for (int i = 0; i < names.Count; i++)
			Walk(children[i], path + "/" + names[i], sb, texts, buttons, toggles);
	}

	// Rows y = 0 (top) down: the ball's kind (1..6, F fish, C coconut, . none), then # for a glass.
	static void Board(StringBuilder sb)
	{
		GameObject field = Engine.Find("Field");
		bool built = false;
		if (field != null)
			foreach (Transform cell in field.transform)
				built |= cell.name.Contains("_") && char.IsDigit(cell.name[0]);
		if (!built)
			return;
		int n = GameConfig.FIELD_SIZE;
		sb.Append("board (Field/x_y)\n ");
		for (int x = 0; x < n; x++)
			sb.Append(' ').Append(x);
		sb.AppendLine();
		for (int y = 0; y < n; y++)
		{
			sb.Append(y).Append(' ');
			for (int x = 0; x < n; x++)
			{
				Ball ball = Cell.GetBall(x, y);
				// Colours 0..5 print as '1'..'6'; fish and coconut are tested first since both are
				// Ball subclasses.
				sb.Append(ball == null ? '.' : ball is BallFish ? 'F' : ball is BallCoconut ? 'C' : (char)('1' + ball.color));
				// Each cell takes two characters: the kind, then '#' or a space.
				sb.Append(Cell.GetGlass(x, y) != null ? '#' : ' ');
			}
			sb.AppendLine();
		}
	}
}
