using System.IO;
using GameServer;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartsAtInitThenStoryThenHome()
	{
		Assert.StartsWith("scene: Init", Look());
		Do("wait 4");
		string story = Look();
		Assert.Contains("scene: Story", story);
		Assert.Contains("music: TitleStory", story);
		ToHomeAfterStory();
		string home = Look();
		Assert.Contains("scene: HomeGugupon", home);
		Assert.Equal("v" + Version.versionFromClient, Shown(home, "board_home/version"));
	}

	void ToHomeAfterStory() => Do("press Space", "wait 2");
}
