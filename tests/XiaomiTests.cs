/*
 * Covers the MitvManager login and purchase messages, the Test scene, and BoardTool's answer file.
 * The login message fills netInfo with the profile and the first photo URL. A purchase reaches the
 * connect-end callback only when AndroidJavaObject.Paid is set, and then a login reply comes
 * before the payment. The last test checks the cell indices that WriteAns writes for the pairs
 * taken in stage 1.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class XiaomiTests : GameTest
{
	[Fact]
	public void MitvLogsInWithTheProfileAndCreditsOnlyAPaidPurchase()
	{
		ToHome();
		var acts = new List<string>();
		// Each server reply the game handles is recorded by name, in order.
		NetInfo.SetConnectEndFunction(acts.Add);
		Do("send MitvManager Java_MILogin", "wait 1");
		Assert.Equal(new[] { "S2C_Login" }, acts);
		Assert.Equal("mitv_10001", PlayerManager.netInfo.loginname);
		Assert.Equal("MiTester", PlayerManager.netInfo.nickname);
		Assert.Equal(File.ReadAllLines(System.AppContext.BaseDirectory + "Resources/data/PhotoUrl.txt")[0], PlayerManager.netInfo.loginphotoUrl);

		// The 99 shows that an unpaid purchase leaves the count alone while a paid one replaces it
		// with the server's value.
		PlayerManager.netInfo.diamond = 99;
		Do("send MitvManager Java_Buy ITEM_DIAMOND_20", "wait 1");
		Assert.Single(acts);
		Assert.Equal(99, PlayerManager.netInfo.diamond);

		UnityEngine.AndroidJavaObject.Paid = true;
		Do("send MitvManager Java_Buy ITEM_DIAMOND_20", "wait 1");
		Assert.Equal(new[] { "S2C_Login", "S2C_Login", "S2C_Payment" }, acts);
		Assert.Equal(5, PlayerManager.netInfo.diamond);
	}

	[Fact]
	public void TestSceneLogsInAndFetchesTheAccountPage()
	{
		Do("wait 1", "load Test", "wait 0.5", "click login_test", "wait 1");
		string gui = Look();
		Assert.Contains("gui label:  login", gui);
		Assert.Matches(@"UID:10001 Session:[0-9a-f]{32}", gui);
		Assert.True(PlayerManager.netInfo.pid > 0);
		Do("click buy");
		Assert.Contains("Xiaomi account (stand-in): sign in to app YOUR_APP_ID", Look());
	}

	[Fact]
	public void TestSceneShowsThePlayersPhoto()
	{
		Login();
		Do("load Test", "wait 1");
		Assert.Equal("picture " + Path.GetFileName(PlayerManager.netInfo.loginphotoUrl), Shown("/map_my_photo"));
	}

	[Fact]
	public void WriteAnsWritesThePairsTakenInTheStage()
	{
		ToMap();
		PlayStage();
		Cell(2, 3);
		Cell(2, 4);
		Cell(4, 7);
		Cell(4, 8);
		// WriteAns writes each pair as two cell indices r * 12 + c, so (2,3) becomes 27 and (4,8)
		// becomes 56, between START and END lines in S01G01_ans.txt under the data path's
		// Resources folder.
		Do("send BoardTool WriteAns");
		Assert.Equal("START\r\n27,28\r\n55,56\r\nEND", File.ReadAllText(Path.Combine(dataPath, "Resources", "S01G01_ans.txt")));
	}
}
