using UnityEngine;
using Xunit;

public class SplashTests : HostTest {
	public SplashTests() : base("Splash") {
	}

	[Fact]
	public void SplashWaitsThenLoadsMainSceneWithVRModeOn() {
		Run("wait 1");
		Assert.NotNull(EngineHost.Find("Splash"));
		Assert.Null(EngineHost.Find("Menu"));

		Assert.True(WaitUntil(() => EngineHost.Find("Menu") != null, 3));
		Assert.Null(EngineHost.Find("Splash"));
		Assert.True(GvrViewer.Instance.VRModeEnabled);
	}
}

public class HomeListTests : HostTest {
	[Fact]
	public void HomeListShowsPlaylistTitlesAndSideListsTheirCategories() {
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item5/Title") != "" && TextAt("Menu/RightList/Item0/Info/Title") != ""));

		string[] expected = Titles(Api("/playlists/1")["videos"]);
		for (int i = 0; i < 6; i++) {
			Assert.Equal(expected[i], TextAt("Menu/VideoList/Item" + i + "/Title"));
		}
		Assert.Contains("Sunrise over the Bay", Run("show Menu/VideoList/Item0"));
		Assert.Contains(TextAt("Menu/LeftList/Item0/Info/Title"), Titles(Api("/videos?category=2")));
		Assert.Contains(TextAt("Menu/RightList/Item0/Info/Title"), Titles(Api("/videos?category=3")));
	}
}
