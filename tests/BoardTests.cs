/*
 * Drives the game through text commands and checks what each board shows and what NetInfo holds
 * afterwards: the vs-AI board's costs and gains and starting a level, a ranking with two accounts
 * on the server, cycling the option pictures and sound mode, the service board's pid, and the
 * shop's offers and payment. The tests expect Shown to give null once an element is gone, which is
 * how each one checks that Escape closed its board.
 */
using GameServer;
using Xunit;

public class BoardTests : GameTest
{
	const string P = "/UI Root/Camera/Panel/";

	[Fact]
	public void VsAIBoardShowsCostAndGainAndStartsThatLevel()
	{
		ToMap();
		Do("click btn_vsAI", "wait 1");
		for (int i = 0; i < 3; i++) {
			Assert.Equal(BoardVsAI.costEnergyList[i].ToString(), Shown($"btn_ai_{i}/cost_energy"));
			Assert.Equal(BoardVsAI.earnEnergyList[i].ToString(), Shown($"btn_ai_{i}/earn_energy"));
		}
		Do("press Escape", "wait 1");
		Assert.Null(Shown("btn_ai_0/cost_energy"));
		// right moves from level 0 to level 1, which the asserts confirm as aiLevel 1 and energy
		// 500 minus that level's cost.
		Do("click btn_vsAI", "wait 1", "press right", "press Space", "wait 2");
		string play = Look();
		Assert.Contains("scene: main_play", play);
		Assert.Equal("0", Shown(play, "ui_battle1/txt_count_1"));
		Assert.Equal(1, PlayerManager.netInfo.aiLevel);
		Assert.Equal(500 - BoardVsAI.costEnergyList[1], PlayerManager.netInfo.energy);
	}

	[Fact]
	public void RankBoardShowsTheServersTopTen()
	{
		Login();
		string other = PlayerManager.netInfo.nickname;
		// A fresh device id and an empty data folder make the restarted host log in as a second
		// account, so the ranking holds two players.
		System.Environment.SetEnvironmentVariable("GUGUPON_DEVICE_ID", System.Guid.NewGuid().ToString("N"));
		System.Environment.SetEnvironmentVariable("GUGUPON_DATA", System.IO.Directory.CreateTempSubdirectory().FullName);
		GuguPonHost.Host.Start();
		ToMap();
		Do("click btn_rank", "wait 2");
		string rank = Look();
		// Both totals and last stages are 0, so the server's ranking falls back to pid order and
		// the earlier login comes first.
		Assert.Equal(new[] { other, PlayerManager.netInfo.nickname }, new[] { Shown(rank, "Name0"), Shown(rank, "Name1") });
		Assert.Equal("0", Shown(rank, "Stage1"));
		Assert.Equal("0", Shown(rank, "Score1"));
		Assert.EndsWith(".png", Shown(rank, "photo_0"));
		Assert.Null(Shown(rank, "Name2"));
		Assert.Equal("2", Shown(rank, "MyRank"));
		Assert.Equal(PlayerManager.netInfo.nickname, Shown(rank, "MyName"));
		Do("press Escape", "wait 1");
		Assert.Null(Shown("MyRank"));
	}

	[Fact]
	public void OptionBoardTurnsMusicAndSoundOnAndOff()
	{
		ToMap();
		Do("press down", "press right", "press right", "press Space", "wait 1");
		// Each right press moves the picture on from 01 to 02, 03, 04 and back to 01; on 03 and 04
		// the music reads none.
		string[] pictures = { "02", "03", "04", "01" };
		string music = Shown(Look(), "music");
		foreach (string p in pictures) {
			Do("press right");
			string look = Look();
			Assert.Equal("sprite option_Button-" + p, Shown(look, "btn_setting"));
			Assert.Equal(p == "03" || p == "04" ? "none" : music, Shown(look, "music"));
		}
		// left goes back from 01 to 04, the picture whose mode is AudioMode.OFF.
		Do("press left");
		Assert.Equal("sprite option_Button-04", Shown("btn_setting"));
		Assert.Equal(AudioMode.OFF, PlayerManager.soundMode);
		Do("press Escape", "wait 1");
		Assert.Null(Shown("btn_setting"));
	}

	[Fact]
	public void ServiceBoardShowsThePlayersId()
	{
		ToMap();
		Do("click btn_service", "wait 1");
		Assert.Equal(PlayerManager.netInfo.pid.ToString(), Shown("board_service/front/txt_player_pid"));
		Do("press Escape", "wait 1");
		Assert.Null(Shown("txt_player_pid"));
	}

	[Fact]
	public void ShopAsksBillingAndCreditsOnlyAPaidPurchase()
	{
		ToMap();
		Do("click btn_shop", "wait 1");
		string shop = Look();
		// Before any purchase the first item shows a count of 20 raised to 40, and the second item
		// carries its first-only mark.
		Assert.Equal("x 20", Shown(shop, "item_0/item_count_origin"));
		Assert.Equal("x 40", Shown(shop, "item_0/item_count"));
		Assert.Equal("30", Shown(shop, "item_1/cost_count"));
		Assert.NotNull(Shown(shop, "item_1/first_only"));
		// Space on the first item opens billing; without Paid the purchase does not complete, so
		// the buy board stays and paymentFlag stays false.
		Do("press Space", "wait 1");
		Assert.NotNull(Shown("board_shop/front/btn_buy_0"));
		Assert.False(PlayerManager.netInfo.paymentFlag);

		UnityEngine.AndroidJavaObject.Paid = true;
		Do("press down", "press Space", "wait 2");
		Assert.Null(Shown("board_shop/front/btn_buy_0"));
		Assert.True(PlayerManager.netInfo.paymentFlag);
		Assert.Equal("5", Shown("txt_player_diamond"));
		Do("click btn_shop", "wait 1");
		shop = Look();
		// After one purchase the first-only bonus is gone and the first item shows its base count
		// of 20.
		Assert.Null(Shown(shop, "item_0/first_only"));
		Assert.Equal("x 20", Shown(shop, "item_0/item_count"));
		Do("press Escape", "wait 1");
		Assert.Null(Shown("board_shop/front/btn_buy_0"));
	}
}
