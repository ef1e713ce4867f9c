/*
 * Runs the app from two start scenes. SplashTests starts from Splash and checks that it stays for
 * at least a second, then gives way to the main scene with VR mode on. HomeListTests uses the
 * default start and compares the menu lists with the API answers, the fading of a side card and a
 * list reopened after the scene UI was disabled.
 */
using UnityEngine;
using Xunit;

public class SplashTests : HostTest {
	/// <summary>
	/// Passing Splash to the base picks the scene the session starts in.
	/// </summary>
	public SplashTests() : base("Splash") {
	}

	[Fact]
	public void SplashWaitsThenLoadsMainSceneWithVRModeOn() {
		Run("wait 1");
		Assert.NotNull(EngineHost.Find("Splash"));
		Assert.Null(EngineHost.Find("Menu"));

		// Menu appearing and Splash being gone are checked together, so the scenes are never both
		// present.
		Assert.True(WaitUntil(() => EngineHost.Find("Menu") != null, 3));
		Assert.Null(EngineHost.Find("Splash"));
		Assert.True(GvrViewer.Instance.VRModeEnabled);
	}
}

public class HomeListTests : HostTest {
	[Fact]
	public void HomeListShowsPlaylistTitlesAndSideListsTheirCategories() {
		// A filled sixth card and a filled right list show that every initial load has answered.
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item5/Title") != "" && TextAt("Menu/RightList/Item0/Info/Title") != ""));

		string[] expected = Titles(Api("/playlists/1")["videos"]);
		// The first page holds the first six playlist videos.
		for (int i = 0; i < 6; i++) {
			Assert.Equal(expected[i], TextAt("Menu/VideoList/Item" + i + "/Title"));
		}
		Assert.Contains("Sunrise over the Bay", Run("show Menu/VideoList/Item0"));
		Assert.Contains(TextAt("Menu/LeftList/Item0/Info/Title"), Titles(Api("/videos?category=2")));
		Assert.Contains(TextAt("Menu/RightList/Item0/Info/Title"), Titles(Api("/videos?category=3")));

		// A side card faded out by Hide comes back with Show.
		SceneVideoItemFlank card = Find("Menu/LeftList/Item0").GetComponent<SceneVideoItemFlank>();
		card.Hide(null);
		Run("wait 0.5");
		Assert.True(card.canvasGroup.alpha < 0.01f);
		card.Show(null);
		Run("wait 0.5");
		Assert.True(card.canvasGroup.alpha > 0.99f);
		Assert.Equal(1, card.transform.localScale.x, 3);
	}

	[Fact]
	public void ListHiddenBeforeItsAnswerOpensAgainWhenShown() {
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item5/Title") != ""));
		// Opens category 2 and disables the scene UI before the answer can arrive; once enabled
		// again, the list must show category 2 and fade fully in.
		Find("Menu/Planets").GetComponent<SceneExplorationList>().Open(2);
		SceneUIController.instance.DisableSceneUI();
		Run("wait 1");
		SceneUIController.instance.EnableSceneUI();
		string[] titles = Titles(Api("/videos?category=2"));
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item0/Title") == titles[0] && Find("Menu/VideoList/Item0").GetComponent<CanvasGroup>().alpha > 0.99f));
	}
}
