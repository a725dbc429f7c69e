using System;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class PlayTests : GameTest
{
	readonly ITestOutputHelper o;
	public PlayTests(ITestOutputHelper o) { this.o = o; }

	void W(string s) => o.WriteLine(string.Join("\n", Array.FindAll(s.Split('\n'), l => !l.StartsWith(" -1 -1 -1 -1 -1 -1 -1 -1 -1 -1 -1 -1") && !l.StartsWith("stage "))));

	[Fact]
	public void Explore()
	{
		ToMap();
		PlayStage();
		W(Do("press Escape", "look"));
		W(Do("press left", "look"));
		W(Do("press right", "press Space", "look"));
		W(Do("press M", "look"));
		W(Do("press down", "look"));
		W(Do("press up", "look"));
		W(Do("press M", "look"));
		Cell(2, 3);
		W(Do("press M", "press Space", "look"));
	}

	[Fact]
	public void ExploreVs()
	{
		ToMap();
		W(Do("click btn_vsAI", "wait 1", "look"));
		W(Do("click btn_ai_0", "wait 2", "look"));
		var sw = System.Diagnostics.Stopwatch.StartNew();
		Cell(3, 1); Cell(2, 8);
		for (int i = 0; i < 200; i++) {
			string l = Do("wait 0.5", "look");
			if (i % 4 == 0) W(l);
			if (l.Contains("music: GameLose") || l.Contains("board_reward")) { W(l); break; }
		}
		o.WriteLine(sw.Elapsed.ToString());
		W(Do("wait 4", "look"));
		W(Do("press Space", "wait 2", "look"));
	}
}
