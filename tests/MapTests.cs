/*
 * Checks the stage map after login, against a server that starts the player with 50 energy and 1
 * diamond. The first test reads the player panel and the stage markers from the look text, then
 * moves the selection with keys, clicks and the page buttons. It also walks the bottom buttons and
 * returns home. The second test opens stage 1's board and checks it against the first line of
 * Stage.txt. It then uses the no-energy board twice: first the one diamond starts play, then, with
 * no diamond left, the board offers a purchase that opens the shop.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

public class MapTests : GameTest
{
	const string P = "/UI Root/Camera/Panel/";

	/// <summary>
	/// With 50 energy, starting a stage is refused, so these tests reach the no-energy board.
	/// </summary>
	public MapTests() : base(new ServerOptions { StartEnergy = 50, StartDiamond = 1 }) { }

	// "stage N: STATUS at X,Y ..." of the look
	static Match Stage(string look, int n) => Regex.Match(look, $"stage {n}: (\\w+) at (-?\\d+),(-?\\d+)(.*)");

	/// <summary>
	/// A stage counts as on screen when its x lies strictly between 0 and 1920; a missing stage
	/// leaves the group empty, and float.Parse then throws.
	/// </summary>
	static bool OnScreen(string look, int n) => float.Parse(Stage(look, n).Groups[2].Value) is > 0 and < 1920;

	[Fact]
	public void MapShowsThePlayerAndTheStagesAndMovesBetweenThem()
	{
		// Login leaves the welcome board open, unlike ToMap, so the test can check it.
		Login();
		string map = Do("press Space", "wait 2", "look");
		Assert.Equal("50", Shown(map, "txt_player_energy"));
		Assert.Equal("1", Shown(map, "txt_player_diamond"));
		Assert.Equal("0", Shown(map, "txt_player_score"));
		Assert.Matches(@"^\d+$", Shown(map, "txt_reload_time"));
		Assert.Contains("：", Shown(map, "game_message/marquee"));
		Assert.Equal("Now", Stage(map, 1).Groups[1].Value);
		Assert.Contains("selected", Stage(map, 1).Groups[4].Value);
		// Range(2, 15) covers stages 2 to 16, and all of them wait; of the first three, only stage
		// 3 carries the diamond marker.
		Assert.All(Enumerable.Range(2, 15), n => Assert.Equal("Wait", Stage(map, n).Groups[1].Value));
		Assert.Contains("diamond", Stage(map, 3).Groups[4].Value);
		Assert.DoesNotContain("diamond", Stage(map, 2).Groups[4].Value);
		Assert.True(OnScreen(map, 1) && !OnScreen(map, 9));

		Assert.NotNull(Shown(map, "board_welcome/front/btn_welcome_ok"));
		Do("press Space", "wait 1");
		Assert.Null(Shown("board_welcome/front/btn_welcome_ok"));

		Do("press right");
		Assert.Contains("selected", Stage(Look(), 2).Groups[4].Value);
		// Seven more presses reach stage 9, which lies off the first page, and the wait lets the
		// map scroll to it.
		for (int i = 0; i < 7; i++) Do("press right");
		map = Do("wait 2", "look");
		Assert.Contains("selected", Stage(map, 9).Groups[4].Value);
		Assert.True(OnScreen(map, 9) && !OnScreen(map, 1));
		// The page buttons scroll back to stage 1's page and forward again to stage 9's.
		Do("click btn_page_prew", "wait 2");
		Assert.True(OnScreen(Look(), 1));
		Do("click btn_page_next", "wait 2");
		Assert.True(OnScreen(Look(), 9));

		// Down leaves the stages for the bottom buttons and lands on shop; the highlighted button
		// shows its _on sprite.
		Do("press down");
		Assert.Equal("sprite btn_shop_on", Shown(P + "btn_shop"));
		Do("press right");
		Assert.Equal("sprite btn_rank_on", Shown(P + "btn_rank"));
		Do("press left", "press left");
		Assert.Equal("sprite btn_vsAI_on", Shown(P + "btn_vsAI"));
		// Up returns to the stages and selects stage 1 again, not stage 9.
		Do("press up", "wait 2");
		map = Look();
		Assert.Equal("sprite btn_vsAI", Shown(map, P + "btn_vsAI"));
		Assert.Contains("selected", Stage(map, 1).Groups[4].Value);

		// Clicking a stage not yet reached selects it but opens no stage board.
		Do($"click {Stage(map, 2).Groups[2]} {Stage(map, 2).Groups[3]}", "wait 1");
		Assert.Contains("selected", Stage(Look(), 2).Groups[4].Value);
		Assert.Null(Shown("board_stage/front/txt_stagenum"));

		// Escape goes home, and entering the map again does not show the welcome board a second
		// time.
		Do("press Escape", "wait 2");
		Assert.Contains("scene: HomeGugupon", Look());
		Do("press Space", "wait 2");
		Assert.Null(Shown("board_welcome/front/btn_welcome_ok"));
	}

	[Fact]
	public void StageBoardTellsTheStageAndNoEnergyBoardSpendsADiamondOrGoesToTheShop()
	{
		Login();
		// The Space presses enter the map, close the welcome board and open stage 1's board.
		Do("press Space", "wait 2", "press Space", "wait 1", "press Space", "wait 2");
		string board = Look();
		Assert.Equal("第1关", Shown(board, "txt_stagenum"));
		// The columns of a Stage.txt line used here are 1 for the name, 2 for the description and
		// 3 for the boss number, zero-padded on screen, so 5 shows as boss_05.
		string[] stage = System.IO.File.ReadAllLines(System.AppContext.BaseDirectory + "Resources/data/Stage.txt")[0].Split('\t');
		Assert.Equal(stage[1], Shown(board, "txt_stagename"));
		Assert.Equal(stage[2], Shown(board, "txt_stagedescribe"));
		Assert.Equal("sprite boss_" + int.Parse(stage[3]).ToString("00"), Shown(board, "board_stage/front/photo"));
		Assert.Equal("0", Shown(board, "txt_stage_myscore"));
		Assert.Equal("0%", Shown(board, "PassTag/txt_num_pass"));

		// OK with too little energy opens the no-energy board, whose highlighted button offers to
		// use a diamond.
		Do("press Space", "wait 1");
		Assert.Equal("sprite btn_use_diamond_on", Shown("board_noenergy/front/btn_diamond"));
		Do("press Space", "wait 2");
		Assert.Contains("scene: main_play", Look());
		Assert.Equal(0, PlayerManager.netInfo.diamond);

		// Escape opens the quit board, left highlights OK, and Space returns to the map.
		Do("press Escape", "press left", "press Space", "wait 2");
		Assert.Equal("0", Shown("txt_player_diamond"));
		// The same path now offers to buy diamonds, because no diamond is left.
		Do("press Space", "wait 1", "press Space", "wait 1");
		Assert.Equal("sprite btn_buy_diamond_on", Shown("board_noenergy/front/btn_diamond"));
		Do("press Space", "wait 1");
		Assert.Equal("x 40", Shown("board_shop/front/item_0/item_count"));

		// After the shop closes, right selects stage 2, which is not reached yet and opens no
		// board.
		Do("press Escape", "wait 1", "press right", "press Space", "wait 1");
		Assert.Null(Shown("board_stage/front/txt_stagenum"));
	}
}
