using System;
using System.IO;
using System.Linq;
using GameServer;
using GuguPonHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own game server's stand-in on 127.0.0.1, new data folders, a new device, and the game from Init.
public abstract class GameTest : IDisposable
{
	protected Server server;
	/// <summary>
	/// Both folders are new for every test instance, so nothing saved by an earlier test is read
	/// back.
	/// </summary>
	protected readonly string data = Temp(), dataPath = Temp();

	protected GameTest() : this(new ServerOptions()) { }

	protected GameTest(ServerOptions options)
	{
		// Environment variables are process-wide and the stub server binds fixed ports, so tests
		// run one at a time. All of these are set before Host.Start so the game started here sees
		// this test's server, folders and device.
		Environment.SetEnvironmentVariable("GUGUPON_SERVER", "127.0.0.1");
		// Port 17801 is the default HttpPort of ServerOptions, so this URL no longer reaches the
		// stub if a test changes HttpPort.
		Environment.SetEnvironmentVariable("GUGUPON_ACCOUNT", "http://127.0.0.1:17801/oauth2/authorize");
		Environment.SetEnvironmentVariable("GUGUPON_DATA", data);
		Environment.SetEnvironmentVariable("GUGUPON_DATAPATH", dataPath);
		Environment.SetEnvironmentVariable("GUGUPON_DEVICE_ID", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dataPath, "Resources"));
		// This overwrites any StagesFile the caller gave, so every server knows the diamond stages
		// of the shipped Stage.txt.
		options.StagesFile = Path.Combine(AppContext.BaseDirectory, "Resources", "data", "Stage.txt");
		StartServer(options);
		// PlayerManager's static state survives from the previous test, so it is reset before the
		// game starts.
		PlayerManager.netInfo = new NetInfo();
		PlayerManager.playMode = PlayMode.Stage;
		PlayerManager.playStageNum = PlayerManager.playStageScore = 0;
		PlayerManager.musicMode = PlayerManager.soundMode = AudioMode.ON;
		PlayerManager.hasKeyControl = PlayerManager.hasClickControl = false;
		PlayerManager.gameStatus = GameStatus.Map;
		UnityEngine.AndroidJavaObject.Paid = false;
		Host.Start();
	}

	static string Temp() => Directory.CreateTempSubdirectory("gugupon").FullName;

	protected void StartServer(ServerOptions options)
	{
		// The old server must release its ports first, or the new listeners fail to bind.
		server?.Stop();
		server = new Server(options);
		server.Start();
	}

	public void Dispose() => server?.Stop();

	// runs the commands; returns what the last one printed
	protected string Do(params string[] commands)
	{
		string o = "";
		foreach (string c in commands) {
			o = Host.Command(c);
			// Any output starting with "error" fails the test and reports the command with its
			// output.
			Assert.False(o.StartsWith("error"), c + ": " + o);
		}
		return o;
	}

	protected string Look() => Do("look");

	// the value shown by the object whose path ends with `path`, or null
	protected static string Shown(string look, string path) =>
		look.Split('\n').Where(l => l.Contains(path + ": ")).Select(l => l.Substring(l.IndexOf(path + ": ") + path.Length + 2).Trim('"')).FirstOrDefault();

	/// <summary>
	/// Shown takes the first line that contains "path: " anywhere in it, so a short path also
	/// matches a longer one ending the same way, and the value's quotes are trimmed.
	/// </summary>
	protected string Shown(string path) => Shown(Look(), path);

	// waits (up to 15 s of game time) for a screen that passes
	protected string Until(Func<string, bool> ok)
	{
		string l = Look();
		// 60 tries of 0.25 s each gives the 15 s limit.
		for (int i = 0; i < 60 && !ok(l); i++) l = Do("wait 0.25", "look");
		Assert.True(ok(l), l);
		return l;
	}

	protected static int[,] Table(string look, out float x0, out float dx, out float y0, out float dy)
	{
		string[] lines = look.Split('\n');
		int t = Array.FindIndex(lines, l => l == "table:");
		var grid = new int[7, 12];
		for (int r = 0; r < 7; r++) {
			// This expects 7 rows of 12 numbers right after the "table:" line.
			int[] row = lines[t + 1 + r].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
			for (int c = 0; c < 12; c++) grid[r, c] = row[c];
		}
		// The eighth line after "table:" holds four name=value numbers after a 7-character prefix:
		// x0, dx, y0 and dy.
		float[] v = lines[t + 8].Substring(7).Split(' ').Select(p => float.Parse(p.Split('=')[1])).ToArray();
		(x0, dx, y0, dy) = (v[0], v[1], v[2], v[3]);
		return grid;
	}

	// clicks cell (row, col) of the table
	protected void Cell(int r, int c)
	{
		Table(Look(), out float x0, out float dx, out float y0, out float dy);
		// A cell's point is x0 + col·dx, y0 + row·dy; for example, row 3, col 5 is at (x0 + 5dx,
		// y0 + 3dy).
		Do($"click {x0 + c * dx} {y0 + r * dy}");
	}

	// until the first-run board has fetched its photos, or is not there
	protected void ToHome()
	{
		Do("wait 4", "press Space", "wait 2");
		// This passes as soon as the first-run board is gone or shows a nickname, so later runs
		// that skip the board also pass.
		Until(l => !l.Contains("boardFirstMirenor") || Shown(l, "txt_nickname") != null);
	}

	// first run: saves the profile the board shows and logs in
	protected void Login()
	{
		ToHome();
		Do("press down", "press Space", "wait 2");
	}

	// logged in, on the map, the welcome board closed
	protected string ToMap()
	{
		Login();
		Do("press Space", "wait 2");
		if (Shown("board_welcome/front/btn_welcome_ok") != null) Do("press Space", "wait 1");
		return Look();
	}

	// from the map: Space on the current stage, then OK on the stage board
	protected string PlayStage()
	{
		Do("press Space", "wait 1", "press Space", "wait 2");
		return Look();
	}
}
