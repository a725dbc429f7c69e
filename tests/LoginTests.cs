/*
 * Drives the first-run login through the game host against the local test server. On the first
 * run, the profile board waits for its photos, lets the player step through photos and draw a new
 * nickname, then saves the chosen profile and logs in. A simulated later launch reuses that saved
 * profile and skips the board. A second test stops the server, or restarts it with failing
 * options, and checks the home screen's message for each case.
 */
using System.Linq;
using GameServer;
using Xunit;

public class LoginTests : GameTest
{
	const string Board = "boardFirstMirenor/front/";

	[Fact]
	public void FirstRunSavesTheProfileAndLogsInThenLaterRunsSkipTheBoard()
	{
		// A fixed seed makes the generated nickname and the starting photo repeat from run to run.
		UnityEngine.Random.seed = 7;
		// OK as soon as the board is there, before its photos are in, does nothing
		Do("wait 4", "press Space");
		// Clicks OK in 0.01 s steps until the click stops returning an error, so OK lands as soon
		// as the board exists and before its photos arrive; the next line checks that no login
		// info file was written then.
		for (int i = 0; i < 100 && GuguPonHost.Host.Command("click btn_ok").StartsWith("error"); i++) Do("wait 0.01");
		Assert.False(System.IO.File.Exists(System.IO.Path.Combine(data, "MirenorLoginInfo")));
		Do("wait 2");
		string first = Until(l => Shown(l, Board + "txt_nickname") != null);
		string nickname = Shown(first, Board + "txt_nickname");
		// Each line of the nickname file holds a tab-separated prefix and suffix, and a generated
		// nickname starts with some prefix and ends with some suffix.
		string[][] parts = System.IO.File.ReadAllLines(System.AppContext.BaseDirectory + "Resources/data/MirenorNickname.txt").Select(l => l.Split('\t')).ToArray();
		Assert.Contains(parts, p => nickname.StartsWith(p[0]));
		Assert.Contains(parts, p => nickname.EndsWith(p[1]));
		Assert.Matches(@"^\d\d/12$", Shown(first, Board + "txt_photo_num"));
		int photo = int.Parse(Shown(first, Board + "txt_photo_num").Substring(0, 2));
		Do("press right");
		// Photos wrap after 12: photo 12 gives 12 % 12 + 1 = 1, shown as 01/12 and 01.png.
		Assert.Equal((photo % 12 + 1).ToString("00") + "/12", Shown(Board + "txt_photo_num"));
		Assert.Equal((photo % 12 + 1).ToString("00") + ".png", Shown(Board + "photo_image").Replace("picture ", ""));
		Do("press left");
		Assert.Equal(photo.ToString("00") + "/12", Shown(Board + "txt_photo_num"));
		// Space on the nickname control draws a new nickname, which must differ from the first
		// one.
		Do("press Space");
		nickname = Shown(Board + "txt_nickname");
		Assert.NotEqual(Shown(first, Board + "txt_nickname"), nickname);

		// Down moves to OK, and Space saves the profile and logs in.
		Do("press down", "press Space", "wait 2");
		string home = Look();
		Assert.DoesNotContain(Board, home);
		Assert.Contains("music: TitleLogin", home);
		Assert.Equal(nickname, PlayerManager.netInfo.nickname);
		Until(l => Shown(l, "board_home/txt_anykey") == "<点任意键继续>");
		Do("press Space", "wait 2");
		Assert.Contains("scene: StageGugupon", Look());

		int pid = PlayerManager.netInfo.pid;
		// A fresh NetInfo and a new Host.Start act as a later launch; the saved file must bring
		// back the same pid, nickname and photo, the one left after right then left.
		PlayerManager.netInfo = new NetInfo();
		GuguPonHost.Host.Start();
		ToHome();
		Assert.DoesNotContain(Board, Look());
		Assert.Equal(pid, PlayerManager.netInfo.pid);
		Assert.Equal(nickname, PlayerManager.netInfo.nickname);
		Assert.Equal(photo.ToString("00") + ".png", PlayerManager.netInfo.loginphotoUrl.Split('/').Last());
	}

	[Fact]
	public void HomeShowsWhyItCannotLogIn()
	{
		// With the server stopped, logging in from home fails and shows the connection message.
		server.Stop();
		ToHome();
		Do("press down", "press Space", "wait 2");
		Assert.Equal("游戏连线失败", Shown("PanelMessage/txt_message"));

		// A server reporting version 2 gives the version message, so the client's version must
		// differ from 2.
		StartServer(new ServerOptions { Version = 2 });
		GuguPonHost.Host.Start();
		ToHome();
		Assert.Equal("版本错误，请下载更新档", Shown("PanelMessage/txt_message"));

		// A closed server shows a longer notice, and Space on it quits the engine.
		StartServer(new ServerOptions { Closed = true });
		GuguPonHost.Host.Start();
		ToHome();
		Assert.StartsWith("为了提供给玩家更好的游戏体验", Shown("PanelMessage/txt_message"));
		Do("press Space");
		Assert.True(UnityEngine.Engine.Quit);
	}
}
