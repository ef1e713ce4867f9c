/*
 * Checks paging of the menu list by swipe: a zero swipe stays on page one, -200 shows the page
 * starting at the seventh playlist title, and +200 returns.
 */
using Xunit;

public class SwipeTests : HostTest {
	[Fact]
	public void SwipeLeftShowsNextPageAndRightThePreviousOne() {
		string[] titles = Titles(Api("/playlists/1")["videos"]);
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item0/Title") == titles[0]));

		Run("look Menu/VideoList", "wait 0.2", "swipe 0");
		Run("wait 2");
		Assert.Equal(titles[0], TextAt("Menu/VideoList/Item0/Title"));

		Run("swipe -200");
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item0/Title") == titles[6]));
		Run("swipe 200");
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item0/Title") == titles[0]));
	}
}
