/*
 * Plays stages and vs-AI games through the look text and cell clicks. Grid flattens the 7×12 table
 * row by row, Score reads the stage score, and stage1 holds the clicks that clear stage 1. Later
 * stages are reached either by clearing stage 1 or by setting playStageNum before loading
 * main_play. Tests cover a cleared stage and its reward, the paid undo after a dead end, the quit
 * board, the win and clear-line callbacks, a diamond stage, and vs-AI wins, losses and a pair
 * taken from the AI.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// Each four numbers are two cells of one pair, (2,3)-(2,4), (2,7)-(2,8), (4,3)-(4,4) and
	/// (4,7)-(4,8); clicking them in this order clears stage 1.
	/// </summary>
	static readonly int[] stage1 = { 2, 3, 2, 4, 2, 7, 2, 8, 4, 3, 4, 4, 4, 7, 4, 8 };

	/// <summary>
	/// Stage n is line n - 1 of Stage.txt, split on tabs; column 8 holds the start table as
	/// comma-separated ids.
	/// </summary>
	static string[] Stage(int n) => File.ReadAllLines(AppContext.BaseDirectory + "Resources/data/Stage.txt")[n - 1].Split('\t');

	/// <summary>
	/// Cast&lt;int&gt; walks the 2D array row by row, so cell (r, c) lands at index r * 12 + c, for
	/// example (3, 7) at 43; -1 marks an empty cell.
	/// </summary>
	static int[] Grid(string look) => Table(look, out _, out _, out _, out _).Cast<int>().ToArray();

	string Score() => Shown("ui_stage/txt_stagescore");

	[Fact]
	public void AStageClearedShowsItsRewardThenTheNextStageOnTheMap()
	{
		ToMap();
		// The clock text is kept so the test can check a second later that time is running.
		string play = PlayStage(), s = Shown(play, "txt_time_s");
		string[] data = Stage(1);
		Assert.Equal(data[8].Split(',').Select(int.Parse), Grid(play));
		Assert.Equal("01", Shown(play, "ui_stage/txt_stagenum"));
		Assert.Equal(data[1], Shown(play, "ui_stage/txt_stagename"));
		Assert.Equal("sprite boss_" + int.Parse(data[3]).ToString("00"), Shown(play, "panel/PhotoBoss"));
		Assert.NotEqual(s, Shown(Do("wait 1", "look"), "txt_time_s"));
		var scores = new int[4];
		// Each pass clicks one pair, two cells of two numbers each, and records the score after
		// it.
		for (int i = 0; i < 16; i += 4) {
			Cell(stage1[i], stage1[i + 1]);
			Cell(stage1[i + 2], stage1[i + 3]);
			scores[i / 4] = int.Parse(Score());
		}
		// 2 a pair, 4 for the second pair of 0s in a row
		Assert.Equal(new[] { 2, 4, 8, 10 }, scores);
		// All 84 cells hold -1 once the eight pairs are gone.
		Assert.All(Grid(Look()), id => Assert.Equal(-1, id));
		Until(l => l.Contains("music: GameWin"));
		string reward = Until(l => l.Contains("board_reward/"));
		Assert.Equal("10", Shown(reward, "mission_completed/txt_stage_nowscore"));
		Assert.Equal("100", Shown(reward, "mission_completed/txt_num_energy"));
		string map = Do("press Space", "wait 2", "look");
		// Clearing stage 1 marks it Clear and makes stage 2 the current one.
		Assert.Contains("stage 1: Clear", map);
		Assert.Contains("stage 2: Now", map);
		Assert.Equal("10", Shown(map, "player_info/txt_player_score"));
	}

	[Fact]
	public void ADeadEndIsUndoneForTwoDiamondsAndPlayGoesOn()
	{
		ToMap();
		PlayStage();
		// The same sixteen numbers, clicked one cell per step, clear stage 1 so that stage 2 can
		// be played.
		for (int i = 0; i < 16; i += 2) Cell(stage1[i], stage1[i + 1]);
		Until(l => l.Contains("board_reward/"));
		Do("press Space", "wait 2");
		string play = PlayStage();
		Assert.Equal("02", Shown(play, "txt_stagenum"));
		// In stage 2, pairing (3,7) with (4,7) leaves a dead end, which brings the lose music and
		// then the undo board.
		Cell(3, 7);
		Cell(4, 7);
		Until(l => l.Contains("music: GameLose"));
		Until(l => l.Contains("BoardUndoAlert/btn_ok"));
		// Space accepts the undo; the table is back when cell (3,7), index 43, holds id 3 again,
		// and it must equal the start table.
		Do("press Space");
		string back = Until(l => Grid(l)[3 * 12 + 7] == 3);
		Assert.Equal(Grid(play), Grid(back));
		Assert.DoesNotContain("BoardUndoAlert/", back);
		Do("wait 1");
		// After the undo, (3,5) and (3,7) clear as a pair scoring 2, and no loss follows.
		Cell(3, 5);
		Cell(3, 7);
		int[] g = Grid(Do("wait 1", "look"));
		Assert.Equal((-1, -1, "2"), (g[3 * 12 + 5], g[3 * 12 + 7], Score()));
		Assert.DoesNotContain("GameLose", Look());
		// Leaves play through the quit board and reads the player panel on the map.
		string map = Do("press Escape", "press left", "press Space", "wait 2", "look");
		Assert.Equal("3", Shown(map, "player_info/txt_player_diamond"));
		Assert.Equal("400", Shown(map, "player_info/txt_player_energy"));
	}

	[Fact]
	public void CancelOnTheUndoBoardGoesBackToTheMap()
	{
		ToMap();
		// Setting playStageNum and loading main_play directly opens stage 2 without clearing stage
		// 1.
		PlayerManager.playStageNum = 2;
		Do("load main_play", "wait 1");
		Cell(3, 7);
		Cell(4, 7);
		Until(l => l.Contains("BoardUndoAlert/btn_ok"));
		// Right moves the highlight off OK before cancel is clicked; cancel returns to the stage
		// map.
		Do("press right", "click BoardUndoAlert/btn_cancel", "wait 2");
		Assert.Contains("scene: StageGugupon", Look());
	}

	[Fact]
	public void TheWinAnimationAndAClearLineEachCallBackOnce()
	{
		// Loads play without logging in and starts both animations by hand; the 10 s wait lets
		// them finish, so a second callback would be counted.
		Do("load main_play", "wait 0.2");
		int wins = 0, lines = 0;
		UnityEngine.GameObject.Find("/PlayAnimatWin").GetComponent<winPlayResult>().Play(() => wins++);
		DrawClearLine d = UnityEngine.GameObject.Find("/mainTable/DrawClearLine_1P").GetComponent<DrawClearLine>();
		// Draws a line three units long, from the origin along x.
		d.Draw(new[] { new UnityEngine.Vector2(0, 0), new UnityEngine.Vector2(3 * d.unitLength, 0) }, () => lines++);
		Do("wait 10");
		Assert.Equal((1, 1), (wins, lines));
	}

	[Fact]
	public void TheFirstClearOfADiamondStageGivesTheDiamond()
	{
		ToMap();
		// Stage 3 is the stage marked with a diamond on the map.
		PlayerManager.playStageNum = 3;
		Do("load main_play", "wait 1");
		// 7s, 15s, fire with the bomb (it frees the walled-in 8), then the 8s
		foreach (int[] c in new[] { new[] { 1, 8, 1, 9 }, new[] { 5, 2, 5, 3 }, new[] { 3, 9, 3, 5 }, new[] { 3, 3, 5, 8 } }) {
			Cell(c[0], c[1]);
			Cell(c[2], c[3]);
		}
		string reward = Until(l => l.Contains("board_reward/"));
		Assert.Equal("1", Shown(reward, "stage_completed/txt_num_diamond"));
		// 2 + 2 + 5 (fire, bomb and three stones) + 2
		Assert.Equal("11", Shown(reward, "stage_completed/txt_stage_nowscore"));
		string map = Do("press Space", "wait 2", "look");
		Assert.Equal("6", Shown(map, "player_info/txt_player_diamond"));
		// The newline must follow the position directly, so once cleared, stage 3's line carries
		// no diamond marker.
		Assert.Matches("stage 3: Clear at [0-9,]+\n", map);
		Assert.Contains("stage 4: Now", map);
	}

	[Fact]
	public void EscapeOrTheMenuAsksToQuit()
	{
		ToMap();
		PlayStage();
		const string q = "BoardQuitAlert/";
		// Escape opens the quit board with cancel highlighted, and Space on cancel closes it.
		Assert.Equal("sprite btn_stage_board_cancel_on", Shown(Do("press Escape", "look"), q + "btn_cancel"));
		Assert.DoesNotContain(q, Do("press Space", "look"));
		Cell(2, 3);
		Cell(2, 4);
		Assert.Equal("2", Score());
		int[] g = Grid(Look());
		// M highlights the quit button in the game menu, and down moves to the button pressed
		// next.
		Assert.Equal("sprite btn_game_quit_on", Shown(Do("press M", "look"), "btn_game_quit"));
		Assert.Equal("sprite btn_game_quit", Shown(Do("press down", "look"), "btn_game_quit"));
		// undo, with a move left: nothing to take back
		string l = Do("press Space", "wait 1", "look");
		Assert.DoesNotContain(q, l);
		Assert.Equal(g, Grid(l));
		Assert.Equal("sprite btn_game_quit_on", Shown(Do("press up", "look"), "btn_game_quit"));
		// Space on quit opens the quit board, left highlights OK, and Space there returns to the
		// map.
		Assert.Equal("sprite btn_stage_board_ok_on", Shown(Do("press Space", "press left", "look"), q + "btn_ok"));
		Assert.Contains("scene: StageGugupon", Do("press Space", "wait 2", "look"));
	}

	[Fact]
	public void VsAIWonWithMorePairsGivesTheLevelsEnergy()
	{
		// Seed 1 fixes the vs-AI table and the AI's choices, so the clicked cells below form
		// pairs.
		UnityEngine.Random.seed = 1;
		ToMap();
		// btn_ai_0 is the first AI level and shows 10 energy as its prize.
		Assert.Equal("10", Shown(Do("click btn_vsAI", "wait 1", "look"), "btn_ai_0/earn_energy"));
		string play = Do("click btn_ai_0", "wait 2", "look");
		Assert.Equal(("0", "0"), (Shown(play, "ui_battle1/txt_count_1"), Shown(play, "ui_battle1/txt_count_2")));
		Assert.DoesNotContain("ui_stage/", play);
		// In this seeded table, (3,1) and (2,8) form a pair; each count adds 2 per pair, so it
		// counts cells.
		Cell(3, 1);
		Cell(2, 8);
		Assert.Equal("2", Shown("txt_count_1"));
		Until(l => Shown(l, "txt_count_2") == "2");
		// the rest as fast as clicks go: the AI waits between its pairs
		for (int k = 0; k < 5; k++) {
			// Each round reads the table afresh, so cells the AI has cleared in the meantime are
			// -1 and left out; cells with the same id are clicked in turn.
			int[] t = Grid(Look());
			foreach (var pair in Enumerable.Range(0, 84).Where(i => t[i] >= 0).GroupBy(i => t[i]))
				foreach (int p in pair) Cell(p / 12, p % 12);
		}
		string end = Until(l => l.Contains("music: GameWin"));
		int me = int.Parse(Shown(end, "txt_count_1")), ai = int.Parse(Shown(end, "txt_count_2"));
		Assert.True(me > ai);
		// Every starting cell ends up in one of the two counts, so the non-empty cells of the
		// start table equal both counts added together.
		Assert.Equal(Grid(play).Count(id => id >= 0), me + ai);
		Assert.Equal("10", Shown(Until(l => l.Contains("board_reward/")), "energy_only/txt_num_energy"));
		Assert.Equal("510", Shown(Do("press Space", "wait 2", "look"), "txt_player_energy"));
	}

	[Fact]
	public void VsAIDropsItsSelectionWhenThePlayerTookItsPairFirst()
	{
		UnityEngine.Random.seed = 1;
		ToMap();
		Do("click btn_vsAI", "wait 1", "click btn_ai_0", "wait 2");
		// with this seed the AI has chosen (4,6) and goes for (1,7)
		Cell(4, 6);
		Cell(1, 7);
		Assert.Equal("2", Shown(Do("wait 2.5", "look"), "txt_count_1"));
		Assert.DoesNotContain(UnityEngine.GameObject.Find("/mainTable").transform.Cast<UnityEngine.Transform>(), t => t.name.StartsWith("Line2P"));
	}

	[Fact]
	public void VsAILostGoesBackToTheMapOnAnyKey()
	{
		// with this seed the AI once froze when a new line was drawn over one still drawing
		UnityEngine.Random.seed = 1;
		ToMap();
		// btn_ai_2 is a higher level; with no player moves, 30 s lets the AI take all 28 cells, 14
		// pairs.
		Do("click btn_vsAI", "wait 1", "click btn_ai_2", "wait 30");
		string end = Until(l => l.Contains("music: GameLose"));
		Assert.Equal(("0", "28"), (Shown(end, "txt_count_1"), Shown(end, "txt_count_2")));
		Until(l => l.Contains("panel/txt_anykey"));
		// A loss shows only the any-key prompt and no reward board.
		Assert.DoesNotContain("board_reward/", Look());
		Assert.Contains("scene: StageGugupon", Do("press Space", "wait 2", "look"));
	}
}
