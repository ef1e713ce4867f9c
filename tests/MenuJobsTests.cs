/*
 * Runs the menu through host commands and checks cards, buttons and the requests the server
 * logged. MenuTest holds the shared reading of a list: Cards maps each card's alpha to its title,
 * null or "?", and Page pads expected titles to the card count. CardsAre waits until the two
 * match, and HomeShown waits for the home list and gaze input. Tests that need a second server
 * keep it in late, which Dispose stops before the base cleanup. Each derived class covers one
 * area, and the last one calls ApiDataProtocol directly to check the query it builds and what it
 * reports.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu's jobs as a user runs them through the host: paging, error and retry, Discover, Me,
/// more apps, and the paged request they rest on.
/// </summary>
public abstract class MenuTest : HostTest {
	/// <summary>
	/// A second server some tests start on a chosen port or data folder; null until then.
	/// </summary>
	protected ApiServer late;

	public override void Dispose() {
		// The base cleanup stops only the first server, so this one is stopped here.
		if (late != null) {
			late.Stop();
		}
		base.Dispose();
	}

	/// <summary>
	/// The titles of a list's cards, null for a hidden card; a card still fading reads "?".
	/// </summary>
	protected static string[] Cards(string list) {
		List<string> cards = new List<string>();
		// Walks Item0, Item1 and onward until a path is missing, so the card count comes from the
		// scene.
		for (int i = 0; EngineHost.Find(list + "/Item" + i) != null; i++) {
			float alpha = Find(list + "/Item" + i).GetComponent<CanvasGroup>().alpha;
			// Alpha above 0.99 counts as shown and below 0.01 as hidden; anything between reads
			// "?", so a fading card fails any comparison with titles or nulls until its fade ends.
			cards.Add(alpha > 0.99f ? TextAt(list + "/Item" + i + "/Title") : alpha < 0.01f ? null : "?");
		}
		return cards.ToArray();
	}

	/// <summary>
	/// The titles padded with hidden cards to the list's card count.
	/// </summary>
	protected static string[] Page(IEnumerable<string> titles, int cards) {
		// With six cards, 8 titles give the first six; 2 titles give those two followed by four
		// nulls.
		string[] page = titles.Take(cards).ToArray();
		// new string[n] holds n nulls, the same value Cards reports for hidden cards; Take caps
		// the page length, so n is never negative.
		return page.Concat(new string[cards - page.Length]).ToArray();
	}

	protected bool CardsAre(string list, string[] expected, float seconds = 5) {
		return WaitUntil(() => Cards(list).SequenceEqual(expected), seconds);
	}

	/// <summary>
	/// Waits for the home list's first page and for gaze input, which is off until the categories load.
	/// </summary>
	protected bool HomeShown() {
		// Fetches the playlist itself, so the expected page follows the server's data.
		string[] first = Page(Titles(Api("/playlists/1")["videos"]), 6);
		return WaitUntil(() => VRInputModule.instance.enabled && Cards("Menu/VideoList").SequenceEqual(first));
	}

	protected static int FreePort() {
		// Port 0 lets the OS choose a free loopback port; stopping the listener frees it again
		// before it is returned.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}
}

public class MenuPagingTests : MenuTest {
	const string List = "Menu/VideoList";

	/// <summary>
	/// current is zero-based while the button names start at Page1; exactly the first two of five
	/// page buttons must show, matching the two pages of this playlist.
	/// </summary>
	static void AssertPageButtons(bool prev, bool next, int current) {
		Assert.Equal(prev, Find(List + "/Prev").GetComponent<Button>().interactable);
		Assert.Equal(next, Find(List + "/Next").GetComponent<Button>().interactable);
		for (int i = 0; i < 5; i++) {
			Assert.Equal(i < 2, Shown(List + "/Pages/Page" + (i + 1)));
			Assert.Equal(i == current, Find(List + "/Pages/Page" + (i + 1)).GetComponent<ScenePageSelItem>().selected);
		}
	}

	[Fact]
	public void NextPrevAndPageNumberButtonsShowTheirPagesAndMarkTheCurrentOne() {
		string[] titles = Titles(Api("/playlists/1")["videos"]);
		// Page splits the playlist into its first and second six-card pages.
		string[] first = Page(titles, 6), second = Page(titles.Skip(6), 6);
		Assert.True(CardsAre(List, first));
		AssertPageButtons(false, true, 0);
		Assert.Equal("2", TextAt(List + "/Pages/Page2/Number"));

		Run("look " + List + "/Next", "tap");
		Assert.True(CardsAre(List, second));
		AssertPageButtons(true, false, 1);

		Run("look " + List + "/Prev", "tap");
		Assert.True(CardsAre(List, first));
		AssertPageButtons(false, true, 0);

		Run("look " + List + "/Pages/Page2", "tap");
		Assert.True(CardsAre(List, second));
		AssertPageButtons(true, false, 1);
		// The selected page button shows its number and the other hides it, as the steps after the
		// switch back to Page1 check.
		Assert.True(Shown(List + "/Pages/Page2/Number"));
		Run("look " + List + "/Pages/Page1", "tap");
		Assert.True(CardsAre(List, first));
		AssertPageButtons(false, true, 0);
		Assert.False(Shown(List + "/Pages/Page2/Number"));
		Assert.True(Shown(List + "/Pages/Page1/Number"));

		// A swipe to the left while looking at the list goes forward, to the right back.
		Run("look " + List, "swipe -200");
		Assert.True(CardsAre(List, second));
		AssertPageButtons(true, false, 1);
		Run("swipe 200");
		Assert.True(CardsAre(List, first));

		// A list shown on its second page that shrinks to one page shows that page on refresh.
		SceneVideoList list = Find(List).GetComponent<SceneVideoList>();
		List<VideoInfo> videos = Api("/playlists/1")["videos"].ToObject<List<VideoInfo>>();
		// The list opened directly with the same videos; two seconds let it settle on the first
		// page.
		list.Open(videos);
		Run("wait 2");
		Assert.True(CardsAre(List, first));
		list.NextPage();
		Assert.True(CardsAre(List, second));
		// Cutting the videos down to six leaves a single page.
		videos.RemoveRange(6, videos.Count - 6);
		list.Refresh();
		Assert.True(CardsAre(List, first));
	}
}

public class MenuErrorTests : MenuTest {
	[Fact]
	public void ListThatCannotConnectShowsErrorAndRetryFillsItOnceServerAnswers() {
		// Nothing listens on this port, so every request fails to connect.
		int port = FreePort();
		// Replaces the base class's session with one pointed at that port.
		host = new HostSession("http://127.0.0.1:" + port, dataDir, "Main");
		Assert.True(WaitUntil(() => Shown("Menu/VideoList/Error")));
		Assert.All(Cards("Menu/VideoList"), Assert.Null);

		// Nothing answers: gaze stays off while the categories are asked for again, and the more
		// apps button stays hidden.
		Assert.False(VRInputModule.instance.enabled);
		Assert.False(Shown("Menu/MoreApps/Button"));

		late = ApiServer.Start(port, null);
		// Gaze coming on shows the categories were asked for again and answered with no user
		// action, while the list stays in error until Retry.
		Assert.True(WaitUntil(() => VRInputModule.instance.enabled));
		Assert.Equal("Travel", Find("Menu/Planets/Planet1/Name").GetComponent<TextMesh>().text);
		Assert.True(Shown("Menu/VideoList/Error"));
		Run("look Menu/VideoList/Error/Retry", "tap");
		Assert.True(CardsAre("Menu/VideoList", Page(Titles(Api("/playlists/1")["videos"]), 6)));
		Assert.False(Shown("Menu/VideoList/Error"));
		// Exactly one playlist request reaches the new server: the one Retry sent.
		Assert.Equal(1, late.Requests.Count(r => r == "GET /playlists/1?resize=640x360"));
	}

	[Fact]
	public void ListAnsweredWith404ShowsErrorAndRetrySendsTheSameRequest() {
		// Set before any frames run, so the list's first request uses this path.
		Find("Menu/LeftList").GetComponent<SceneVideoList>().initialApi = "/videos?category=9";
		// The list appends resize=640x360 to the query the path already has.
		const string request = "GET /videos?category=9&resize=640x360";
		Assert.True(WaitUntil(() => Shown("Menu/LeftList/Error")));
		Assert.All(Cards("Menu/LeftList"), Assert.Null);
		// Waits for loading to end, so Retry is not tapped while the first request is still
		// pending.
		Assert.True(WaitUntil(() => !Shown("HUD/HUDCanvas/Loading")));

		Run("look Menu/LeftList/Error/Retry", "tap");
		// The error hides as soon as Retry is tapped and shows again when the repeated request
		// fails.
		Assert.False(Shown("Menu/LeftList/Error"));
		Assert.True(WaitUntil(() => Shown("Menu/LeftList/Error")));
		// Two identical requests: the first load and the retry.
		Assert.Equal(2, server.Requests.Count(r => r == request));
	}
}

public class MenuDiscoverTests : MenuTest {
	static SceneExplorationItemHotSelItem Tag(int i) {
		return Find("Menu/Tags/Tag" + i).GetComponent<SceneExplorationItemHotSelItem>();
	}

	[Fact]
	public void PlanetOpensItsCategoryAndHotTagsAndTagsNarrowTheList() {
		// A planet wired to a category the server does not list.
		Find("Menu/Planets/Planet3").GetComponent<SceneExplorationItemCategory>().categoryId = 9;
		// Planet names come from the server's categories; the planet given category 9 is hidden
		// because no category matches it.
		Assert.True(WaitUntil(() => Find("Menu/Planets/Planet1/Name").GetComponent<TextMesh>().text == "Travel"));
		Assert.Equal("Nature", Find("Menu/Planets/Planet2/Name").GetComponent<TextMesh>().text);
		Assert.False(Shown("Menu/Planets/Planet3"));

		Run("look Menu/Discover", "tap", "look Menu/Planets/Planet1", "wait 0.1");
		Assert.True(Shown("Menu/Selector"));
		// Gazing at a planet moves the selector onto it.
		Assert.Equal(Find("Menu/Planets/Planet1").transform.position, Find("Menu/Selector").transform.position);

		Run("tap");
		// The tags stay hidden until the category's hot tags arrive, checked up to two seconds
		// later.
		Assert.False(Shown("Menu/Tags"));
		Assert.True(CardsAre("Menu/VideoList", Page(Titles(Api("/videos?category=1")), 6)));
		Assert.Equal("Travel", TextAt("Menu/Section/Title"));
		// One page: neither paging button acts and only the first page button shows.
		Assert.False(Find("Menu/VideoList/Next").GetComponent<Button>().interactable);
		Assert.False(Find("Menu/VideoList/Prev").GetComponent<Button>().interactable);
		Assert.False(Shown("Menu/VideoList/Pages/Page2"));
		Assert.True(WaitUntil(() => Shown("Menu/Tags"), 2));
		// ALL comes first, followed by the category's hot tags in order.
		Assert.Equal(new[] { "ALL", "Beach", "Mountain", "City" }, Enumerable.Range(0, 4).Select(i => TextAt("Menu/Tags/Tag" + i + "/Text")));
		Assert.True(Tag(0).selected);

		Run("look Menu/Tags/Tag1", "tap");
		// A tag lists videos by tag rather than by category, and only its selector stays selected.
		Assert.True(CardsAre("Menu/VideoList", Page(Titles(Api("/videos?t=Beach")), 6)));
		Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(i => Tag(i).selected));

		Run("look Menu/Tags/Tag0", "tap");
		Assert.True(CardsAre("Menu/VideoList", Page(Titles(Api("/videos?category=1")), 6)));
		Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => Tag(i).selected));

		// Fewer tags than before: the selectors past them are hidden.
		Find("Menu/Tags").GetComponent<SceneExplorationItemHotTagSel>().Init("ALL", new List<VideoTagInfo> { new VideoTagInfo { name = "Ocean" } });
		// ALL plus one tag leaves two of the four selectors shown.
		Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => Shown("Menu/Tags/Tag" + i)));
	}
}

public class MenuMeTests : MenuTest {
	[Fact]
	public void MeWithoutDownloadsShowsTheEmptyListText() {
		Assert.True(HomeShown());
		// The wait lets the Me list settle before it is checked as empty.
		Run("look Menu/Me", "tap", "wait 1");
		Assert.True(Shown("Menu/NoDownloads"));
		Assert.All(Cards("Menu/VideoList"), Assert.Null);
		Assert.Equal("Downloaded Videos", TextAt("Menu/Section/Title"));
	}

	[Fact]
	public void MeShowsDownloadedVideosWithTheirLocalThumbnails() {
		// Written as DownloadManager writes a finished download: local media, thumbnail and avatar.
		string files = Path.Combine(ApiServer.DefaultDataDir, "files");
		Directory.CreateDirectory(Path.Combine(dataDir, "downloads"));
		JArray saved = new JArray();
		foreach (JObject video in Api("/videos?category=3").Take(2)) {
			string stem = Path.Combine(dataDir, "downloads", MD5.Md5Sum((int)video["uid"] + "veerdownloads"));
			File.Copy(Path.Combine(files, "thumb" + ((int)video["uid"]).ToString("00") + ".png"), stem + ".jpg");
			File.Copy(Path.Combine(files, "avatar3.png"), stem + "u.jpg");
			// The video file only has to exist; nothing here reads its content.
			File.WriteAllBytes(stem + ".mp4", new byte[16]);
			// Without the resized thumbnail, the card has only the local URL to load from.
			video.Remove("thumbnail_resized");
			video["thumbnail"] = new JObject { ["url_normal_medium"] = "file://" + stem + ".jpg" };
			video["media"] = new JArray(new JObject { ["resolution"] = 0, ["name"] = "local", ["url"] = "file://" + stem + ".mp4" });
			video["user"]["profile"]["avatar_url_small"] = "file://" + stem + "u.jpg";
			saved.Add(video);
		}
		File.WriteAllText(Path.Combine(dataDir, "downloads", "veerdownloads.info"), saved.ToString());

		Assert.True(HomeShown());
		// The server is stopped before Me opens, so every card must fill from local files.
		server.Stop();
		Run("look Menu/Me", "tap");
		Assert.True(CardsAre("Menu/VideoList", Page(saved.Select(v => (string)v["title"]), 6)));
		Assert.False(Shown("Menu/NoDownloads"));
		for (int i = 0; i < 2; i++) {
			// The sample thumbnail is 16 pixels wide and the avatar 4, so these widths show both
			// images were read from the copied files.
			Assert.True(WaitUntil(() => Find("Menu/VideoList/Item" + i + "/Thumbnail").GetComponent<RawImage>().texture.width == 16));
			Assert.Equal(4, Find("Menu/VideoList/Item" + i + "/Avatar").GetComponent<RawImage>().texture.width);
		}
	}
}

public class MenuMoreAppsTests : MenuTest {
	[Fact]
	public void MoreAppsCardsOpenTheInstalledAppOrTheStorePage() {
		JToken apps = Api("/cross_promotions");
		// Marks the first app as installed, which decides its button text and what a tap on it
		// opens.
		Device.InstalledSchemas.Add((string)apps[0]["schema"]);
		Transform content = Find("Menu/MoreApps/Panel/Content").transform;
		// Two cards and gaze input on mean the promotions have loaded and the menu is ready.
		Assert.True(WaitUntil(() => content.childCount == 2 && VRInputModule.instance.enabled));
		Assert.True(Shown("Menu/MoreApps/Button"));

		Run("look Menu/MoreApps/Button", "tap");
		// Opening the panel turns gaze input off.
		Assert.False(VRInputModule.instance.enabled);
		MoreAppItem[] cards = content.GetComponentsInChildren<MoreAppItem>(true);
		Assert.True(WaitUntil(() => cards.All(c => c.loaded && c.canvasGroup.alpha > 0.99f)));
		Assert.Equal(apps.Select(a => (string)a["app_name"]), cards.Select(c => c.title.text));
		// Each cover image is 12 pixels wide.
		Assert.All(cards, c => Assert.Equal(12, c.image.texture.width));
		Assert.Equal(new[] { "Open now", "Download now" }, cards.Select(c => c.buttonText.text));
		// Initialised again with its cover loaded, a card shows that cover again.
		cards[0].Init(apps[0].ToObject<MoreAppData>(), 0);
		Assert.True(WaitUntil(() => cards[0].canvasGroup.alpha > 0.99f && cards[0].canvasGroup.blocksRaycasts, 1));

		// Gaze is off: holding the gaze on a card does nothing; a touch on it opens the app.
		Run("look Menu/MoreApps/Panel/Content/MoreAppItem(Clone)/Button", "wait 2.5");
		// The 2.5-second dwell opened nothing, because gaze is off.
		Assert.Empty(Device.OpenedApps);
		Run("tap");
		Assert.Equal(new[] { (string)apps[0]["schema"] }, Device.OpenedApps);
		Assert.Empty(Application.openedURLs);
		// Both clones carry the same name, so the second card is targeted by its object rather
		// than by a path.
		EngineHost.GazeTarget = cards[1].button.gameObject;
		Run("tap");
		// The app is not installed, so its store link opens; the last event's properties then hold
		// its name, 2 and false.
		Assert.Equal(new[] { (string)apps[1]["store"] }, Application.openedURLs);
		Mixpanel.Event last = Mixpanel.Events.Last();
		Assert.Equal((string)apps[1]["app_name"], last.properties["app名称"]);
		Assert.Equal(2, last.properties["app展示位置"]);
		Assert.Equal(false, last.properties["是否已安装"]);

		Run("look Menu/MoreApps/Panel/Close", "tap");
		// Closing the panel turns gaze back on and shows the entry button again.
		Assert.True(VRInputModule.instance.enabled);
		Assert.False(Shown("Menu/MoreApps/Panel"));
		Assert.True(Shown("Menu/MoreApps/Button"));
	}

	[Fact]
	public void ButtonStaysHiddenWhenTheClientConfigTurnsCrossPromotionOff() {
		// A copy of the catalogue with cross promotion switched off, served by a second server
		// from the test's own folder.
		string data = Path.Combine(dataDir, "api");
		Directory.CreateDirectory(data);
		JObject catalogue = JObject.Parse(File.ReadAllText(Path.Combine(ApiServer.DefaultDataDir, "catalogue.json")));
		catalogue["client_config"]["cross_promotion_enable"] = false;
		File.WriteAllText(Path.Combine(data, "catalogue.json"), catalogue.ToString());
		late = ApiServer.Start(0, data);
		// A new session against that server replaces the first.
		host = new HostSession(late.Url, dataDir, "Main");

		Assert.True(HomeShown());
		// The client config is fetched, and since it disables the feature, the promotions are
		// never requested.
		Assert.Contains("GET /client_configs", late.Requests);
		Run("wait 0.5");
		Assert.False(Shown("Menu/MoreApps/Button"));
		Assert.DoesNotContain("GET /cross_promotions", late.Requests);
	}
}

public class MenuApiDataTests : MenuTest {
	/// <summary>
	/// Every callback is recorded, so tests can wait on the count and inspect each report in order.
	/// </summary>
	readonly List<(bool success, Pagination pagination, List<VideoInfo> data)> results = new List<(bool, Pagination, List<VideoInfo>)>();

	void Loaded(bool success, int page, int per, Pagination pagination, List<VideoInfo> data) {
		// page and per are not kept; tests check the request the server logged instead.
		results.Add((success, pagination, data));
	}

	[Fact]
	public void LoadAddsPagingToTheQueryAndReportsDataWithPagination() {
		ApiDataProtocol<List<VideoInfo>> api = new ApiDataProtocol<List<VideoInfo>>();
		// Page 2 with 3 per page is appended with & because the path already has a query.
		api.Load("/videos?category=2", Loaded, 2, 3);
		Assert.True(WaitUntil(() => results.Count == 1));
		Assert.Contains("GET /videos?category=2&page=2&per=3", server.Requests);
		Assert.True(results[0].success);
		Assert.Equal(Titles(Api("/videos?category=2&page=2&per=3")), results[0].data.Select(v => v.title));
		Assert.Equal(2u, results[0].pagination.current_page);
		// Pagination carries the current page and a total of five videos in category 2.
		Assert.Equal(5u, results[0].pagination.total_count);

		// Page 0 adds no paging parameters, so the request is the bare path and all twelve videos
		// return.
		api.Load("/videos", Loaded, 0);
		Assert.True(WaitUntil(() => results.Count == 2));
		Assert.Contains("GET /videos", server.Requests);
		Assert.Equal(12, results[1].data.Count);
	}

	[Fact]
	public void LoadReportsFailureForAnErrorCodeOrAFailedRequestAndRetryResends() {
		ApiDataProtocol<List<VideoInfo>> api = new ApiDataProtocol<List<VideoInfo>>();
		api.Load("/nothing", Loaded);
		Assert.True(WaitUntil(() => results.Count == 1));
		// Default paging is page 1 with 10 per page, added with ? because the path has no query.
		Assert.Contains("GET /nothing?page=1&per=10", server.Requests);
		// An error answer for an unknown path reports failure with null data.
		Assert.False(results[0].success);
		Assert.Null(results[0].data);

		// With the server stopped, the request itself fails and is reported the same way.
		server.Stop();
		api.Load("/videos", Loaded, 1, 4);
		Assert.True(WaitUntil(() => results.Count == 2));
		Assert.False(results[1].success);

		late = ApiServer.Start(server.Port, null);
		// Retry resends the last request, with the same page and per, to the new server on that
		// port.
		api.Retry();
		Assert.True(WaitUntil(() => results.Count == 3));
		Assert.True(results[2].success);
		Assert.Equal(4, results[2].data.Count);
		Assert.Equal(1, late.Requests.Count(r => r == "GET /videos?page=1&per=4"));
	}
}
