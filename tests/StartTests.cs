/*
 * Checks the opening scene order: Init, then Story with its music after four seconds, then Home on
 * Space, where the label shows Version.versionFromClient prefixed by v.
 */
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartsAtInitThenStoryThenHome()
	{
		Assert.StartsWith("scene: Init", Look());
		string story = Do("wait 4", "look");
		Assert.Contains("scene: Story", story);
		Assert.Contains("music: TitleStory", story);
		string home = Do("press Space", "wait 2", "look");
		Assert.Contains("scene: HomeGugupon", home);
		Assert.Equal("v" + Version.versionFromClient, Shown(home, "board_home/version"));
	}
}
