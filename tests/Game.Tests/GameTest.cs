using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the host example starts it, with fresh state for each test; the game server stand-in on loopback.
public abstract class GameTest : IDisposable
{
	protected const float FRAME = 0.05f;
	static readonly int port = 20000 + Environment.ProcessId % 20000;
	static GameServer server;

	static GameTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/api/");
		Debug.Output = TextWriter.Null;
	}

	protected GameTest()
	{
		PlayerPrefs.DeleteAll();
		Environment.SetEnvironmentVariable("FB_USER", null);
		FB.Logout();
		Fresh();
	}

	// What a new run of the app starts with: an empty scene and static state; the saved data (and the sign-in session) stays.
	static void Fresh()
	{
		Engine.Reset();
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DialogManager).TypeHandle);
		ResetStatics(typeof(GameEvents));
		// DialogManager's static constructor subscribes once per process: subscribe again, as a new process would.
		GameEvents.OnScreenSizeChanged += (Action)Delegate.CreateDelegate(typeof(Action),
			typeof(DialogManager).GetMethod("OnScreenSizeChanged", BindingFlags.Static | BindingFlags.NonPublic));
		ResetStatics(typeof(FacebookController));
		ResetStatics(typeof(ServerData));
		ResetStatics(typeof(Http));
		ResetStatics(typeof(Soomla.Store.StoreEvents));
		ResetStatics(typeof(ChartboostSDK.Chartboost));
		ChartboostSDK.Chartboost.log.Clear();
		NotificationPlugin.Schedule.Clear();
		FB.requests.Clear();
		SetStatic(typeof(FacebookInterface), "_instance", null);
		SetStatic(typeof(DialogManager), "openDialogs", new List<Dialog>());
		SetStatic(typeof(SimpleTimer), "timers", new List<SimpleTimer>());
		SetStatic(typeof(Scores), "_current", 0L);
		ServerAPI.startGameCalled = false;
		ServerAPI.changeUser = false;
		ServerData.serverEntities = new List<ServerEntity>();
		ServerData.messageEntities = new List<MessageEntity>();
		Main.user = new AppUser();
		Globals.EndLevel = 1;
		Globals.endGameInitialized = Globals.ShowAnimation = Globals.tutorialTapStep = Globals.gameStarted = false;
		TaskManager.currentTask = null;
		Level.current = null;
		UnityEngine.Random.seed = 1;
	}

	protected void Restart()
	{
		Fresh();
		StartGame();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
	}

	// Each static delegate field of a type becomes one that does nothing, so no handler of an earlier test is left.
	static void ResetStatics(Type type)
	{
		foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly)
			{
				MethodInfo invoke = f.FieldType.GetMethod("Invoke");
				ParameterExpression[] args = Array.ConvertAll(invoke.GetParameters(), p => Expression.Parameter(p.ParameterType));
				f.SetValue(null, invoke.ReturnType == typeof(void) ? Expression.Lambda(f.FieldType, Expression.Empty(), args).Compile() : null);
			}
	}

	static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	protected static void StartServer()
	{
		if (server == null)
		{
			server = new GameServer(port);
			server.Start();
		}
	}

	protected static GameServer Server
	{
		get { StartServer(); return server; }
	}

	// Builds the scene and runs the first frames: Main.Start and the Welcome popup.
	protected void StartGame()
	{
		GameScene.Build();
		Frames(3);
	}

	protected void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step(FRAME);
	}

	protected void Wait(float seconds)
	{
		Frames((int)Math.Ceiling(seconds / FRAME));
	}

	// Steps frames in real time until the condition holds (server answers come on other threads).
	protected void WaitFor(Func<bool> condition)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Engine.Step(FRAME);
			Thread.Sleep(5);
		}
	}

	// Steps until the game has no request to the server in flight.
	protected void WaitForServer()
	{
		Frames(1);
		WaitFor(() => Http.Instance.nRequests == 0);
	}

	protected static GameObject Find(string path)
	{
		GameObject go = Engine.Find(path);
		Assert.True(go != null, "no such object: " + path);
		return go;
	}

	protected static bool Shown(string path)
	{
		GameObject go = Engine.Find(path);
		return go != null && go.activeInHierarchy;
	}

	protected void Click(string path)
	{
		Click(Find(path));
	}

	protected void Click(GameObject go)
	{
		Assert.True(go.activeInHierarchy, go.name + " is not shown");
		Engine.Click(go);
		Frames(2);
	}

	protected static string Text(string path)
	{
		return Find(path).GetComponent<Text>().text;
	}

	protected void LogIn()
	{
		StartServer();
		Click("Welcome/buttonFBconnectIdle");
		WaitForServer();
		WaitForServer();
		WaitForServer();
	}

	// Opens level id from the map and plays until the board takes input.
	protected void PlayLevel(int id)
	{
		Click("Welcome/buttonNothanksIdle");
		Click("Map/level" + id);
		Click("LevelStart/buttonPlay");
		Wait(3.5f);
		Assert.True(Globals.gameStarted);
	}

	// Colours the board by diagonals, so it holds no line.
	protected static void ColourByDiagonals()
	{
		for (int x = 0; x < GameConfig.FIELD_SIZE; x++)
			for (int y = 0; y < GameConfig.FIELD_SIZE; y++)
				Cell.GetBall(x, y).color = (x + 2 * y) % 5;
	}

	// A swap of two neighbours that makes a line, found on the board as it is.
	protected static (Ball, Ball) FindMove()
	{
		int size = GameConfig.FIELD_SIZE;
		for (int y = 0; y < size; y++)
			for (int x = 0; x < size; x++)
				foreach ((int dx, int dy) in new[] { (1, 0), (0, 1) })
				{
					Ball a = Cell.GetBall(x, y), b = Cell.GetBall(x + dx, y + dy);
					if (a == null || b == null || a is BallFish || a is BallCoconut || b is BallFish || b is BallCoconut)
						continue;
					(a.color, b.color) = (b.color, a.color);
					bool line = Line(a) || Line(b);
					(a.color, b.color) = (b.color, a.color);
					if (line)
						return (a, b);
				}
		return (null, null);
	}

	static bool Line(Ball ball)
	{
		foreach ((int dx, int dy) in new[] { (1, 0), (0, 1) })
		{
			int n = 1;
			for (int s = -1; s <= 1; s += 2)
				for (int k = 1; ; k++)
				{
					Ball other = Cell.GetBall(ball.x + s * k * dx, ball.y + s * k * dy);
					if (other == null || other is BallFish || other is BallCoconut || other.color != ball.color)
						break;
					n++;
				}
			if (n >= 3)
				return true;
		}
		return false;
	}

	protected void MakeMove()
	{
		(Ball a, Ball b) = FindMove();
		Assert.NotNull(a);
		Engine.Drag(a.gameObject, b.gameObject);
		Frames(2);
	}
}
